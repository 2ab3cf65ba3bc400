/*
 * Immutable event that carries the referrer reward that was received; its only field is set in the
 * constructor.
 */
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Utility.Notifications
{
    public class ReferrerRewardNotificationReceived : IEvent
    {
        public readonly PlayerReward reward;

        public ReferrerRewardNotificationReceived(PlayerReward reward)
        {
            this.reward = reward;
        }
    }
}
