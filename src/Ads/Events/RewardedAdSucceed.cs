using ElteVan.Mimicry.Utility.Events;
using PlayFab.ClientModels;

namespace ElteVan.Mimicry.Ads.Events
{
    /// <summary>
    /// A rewarded ad was watched to the end for this placement.
    /// </summary>
    public class RewardedAdSucceed : IEvent
    {
        public readonly AdPlacementDetails placement;

        public RewardedAdSucceed(AdPlacementDetails placement)
        {
            this.placement = placement;
        }
    }
}
