/*
 * Event carrying the player who declined a friendship request, queued by SidePopupQueue as a
 * popup.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.User.Friends
{
    public class FriendshipDeclined : IEvent
    {
        public readonly Player player;

        public FriendshipDeclined(Player player)
        {
            this.player = player;
        }
    }
}
