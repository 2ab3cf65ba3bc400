/*
 * Event carrying the player who sent a friendship request, queued by SidePopupQueue as a popup.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.User.Friends
{
    public class FriendshipRequested : IEvent
    {
        public readonly Player player;

        public FriendshipRequested(Player player)
        {
            this.player = player;
        }
    }
}
