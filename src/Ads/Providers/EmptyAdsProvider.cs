using System.Threading.Tasks;
using PlayFab.ClientModels;

namespace ElteVan.Mimicry.Ads.Providers
{
    /// <summary>
    /// A provider that shows no ads: nothing loads, so no ad is shown and no reward is given.
    /// </summary>
    public class EmptyAdsProvider : AdsProvider
    {
        // Methods

        public override void Init()
        {
            logger.Log("Init");
        }

        public override Task ShowAd(float delay = 0f, string placement = null)
        {
            return Task.CompletedTask;
        }

        public override void ShowRewardedAd(AdPlacementDetails placement)
        {
        }

        public override void ShowBanner(BannerPosition position)
        {
        }

        public override void HideBanner()
        {
        }

        public override bool RewardedIsLoaded()
        {
            return false;
        }

        public override bool InterstitialIsLoaded()
        {
            return false;
        }

        public override void SetUserId(string userId)
        {
        }
    }
}
