/*
 * Event-bus event carrying one PlayerReward, set at construction and read-only afterward.
 */
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.PlayFab.Events
{
    public class PlayerRewarded : IEvent
    {
        public readonly PlayerReward reward;

        public PlayerRewarded(PlayerReward reward)
        {
            this.reward = reward;
        }
    }
}
