/*
 * Event carrying the player who accepted a friendship request, queued by SidePopupQueue as a
 * popup.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.User.Friends
{
    public class FriendshipAccepted : IEvent
    {
        public readonly Player player;

        public FriendshipAccepted(Player player)
        {
            this.player = player;
        }
    }
}
