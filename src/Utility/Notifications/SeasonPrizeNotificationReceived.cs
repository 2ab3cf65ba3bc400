/*
 * Immutable event that carries the season prize that was received; its only field is set in the
 * constructor.
 */
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Utility.Notifications
{
    public class SeasonPrizeNotificationReceived : IEvent
    {
        public readonly SeasonPrize seasonPrize;

        public SeasonPrizeNotificationReceived(SeasonPrize seasonPrize)
        {
            this.seasonPrize = seasonPrize;
        }
    }
}
