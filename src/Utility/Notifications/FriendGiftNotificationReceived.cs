/*
 * Immutable event that carries the received friend gift; its only field is set in the constructor.
 */
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Utility.Notifications
{
    public class FriendGiftNotificationReceived : IEvent
    {
        public readonly FriendGift friendGift;

        public FriendGiftNotificationReceived(FriendGift friendGift)
        {
            this.friendGift = friendGift;
        }
    }
}
