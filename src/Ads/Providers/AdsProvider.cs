/*
 * Base for ad backends. Concrete providers implement the show, banner, load-check and user id
 * calls. This class stores the config, the no-ads flag and the canceling flag that AdsManager
 * sets. Both the config and no-ads setters trace the new value through a logger created in Awake,
 * so a subclass that overrides Awake must call the base version before any setter runs.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Shop.Events;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.ItemDataObjects;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Extensions.Values;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using GameItem = ElteVan.Mimicry.User.GameItem;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Ads.Providers
{
    public abstract class AdsProvider : MonoBehaviour
    {
        protected Logger logger;
        protected AdsConfig adsConfig;
        protected bool isNoAds;

        public abstract void Init();

        public abstract Task ShowAd(float delay = 0f, string placement = null);

        public abstract void ShowRewardedAd(AdPlacementDetails placement);

        public abstract void ShowBanner(BannerPosition position);

        public abstract void HideBanner();

        public abstract bool RewardedIsLoaded();

        public abstract bool InterstitialIsLoaded();

        public abstract void SetUserId(string userId);

        protected virtual void Awake()
        {
            logger = Logger.Create(this);
        }

        public AdsConfig Config
        {
            get => adsConfig;
            set
            {
                // Tracing reads the fields of value before storing it, so a null config throws
                // here, and string.Join throws when excludePlacements is null. The three
                // reward-offer fields are stored but not traced.
                logger.Trace("Config",
                    "periodInterstitial:", value.periodInterstitial,
                    "periodInterstitialIOS:", value.periodInterstitialIOS,
                    "excludePlacements:", string.Join(",", value.excludePlacements),
                    "bannerEnabled:", value.bannerEnabled);

                adsConfig = value;
            }
        }

        public bool IsNoAds
        {
            get { return isNoAds; }
            set
            {
                logger.Trace("IsNoAds", value);

                isNoAds = value;
            }
        }

        public bool CancelingAds { get; set; }
    }
}
