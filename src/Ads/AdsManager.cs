/*
 * Fronts the AdsProvider component it adds in Awake: that provider starts with the inspector
 * default config, and every public ad call is forwarded to it. After login, OnPlayerLoggedIn reads
 * the user's items and ad config once. It then subscribes so that later changes keep the
 * provider's no-ads flag and config current. Init initializes the provider once; repeated calls
 * return early.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Background.IAP;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.ItemDataObjects;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Ads.Providers;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions.Values;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using GameItem = ElteVan.Mimicry.User.GameItem;

namespace ElteVan.Mimicry.Ads
{
    public class AdsManager : MonoBehaviour
    {
        [SerializeField]
        protected AdsConfig defaultAdsConfig;

        [SerializeField]
        protected ShopItemInfo noAdsInfo;

        private AdsProvider provider;

        private readonly Subscriptions subscriptions = new Subscriptions();

        public bool IsInitialized { get; private set; }

        public AdsConfig AdsConfig => provider.Config;

        /// <summary>
        /// Set when a rewarded offer's ad was watched; RewardedAdsManager consumes it.
        /// </summary>
        public bool RewardOfferSuccess { get; set; }

        public bool IsNoAds => provider != null && provider.IsNoAds;

        protected void Awake()
        {
            // The provider only exists after this line, so every member except IsNoAds assumes
            // Awake has already run.
            provider = gameObject.AddComponent<EmptyAdsProvider>();
            // The Config setter traces the value's fields, so defaultAdsConfig and its
            // excludePlacements array must be assigned, or this setter throws.
            provider.Config = defaultAdsConfig;
        }

        private void UpdateNoAds(GameItem[] allItems)
        {
            // Ads are off only when some item matches the no-ads shop entry and also has an
            // inventory item. For example, an entry with that info but a null inventoryItem leaves
            // ads on.
            provider.IsNoAds = allItems.Any(x => x.info == noAdsInfo && x.inventoryItem != null);
        }

        private void UpdateAdsConfig(AdsConfig config)
        {
            // A null config from the user service keeps the current config, which on first load is
            // the inspector default.
            if (config != null)
            {
                provider.Config = config;
            }
        }

        public bool CancelingAds
        {
            get => provider.CancelingAds;
            set => provider.CancelingAds = value;
        }

        public void Init()
        {
            if (IsInitialized)
            {
                return;
            }

            provider.Init();

            IsInitialized = true;
        }

        public async Task OnPlayerLoggedIn()
        {
            var allItems = await UserService.GameItems.GetValue();
            UpdateNoAds(allItems);

            var adsConfig = await UserService.AdsConfig.GetValue();
            UpdateAdsConfig(adsConfig);

            // Dropping earlier subscriptions first keeps repeated logins from stacking handlers.
            // The current values were already applied above.
            subscriptions.UnsubscribeAll();
            subscriptions
                .Add(UserService.GameItems.Subscribe(UpdateNoAds, false))
                .Add(UserService.AdsConfig.Subscribe(UpdateAdsConfig, false));
        }

        /// <summary>
        /// Returns the provider's task, passing delay and placement through unchanged.
        /// </summary>
        public Task ShowAd(float delay = 0f, string placement = null)
        {
            return provider.ShowAd(delay, placement);
        }

        public void ShowRewardedAd(AdPlacementDetails placement)
        {
            provider.ShowRewardedAd(placement);
        }

        public void ShowBanner(BannerPosition position)
        {
            provider.ShowBanner(position);
        }

        public void HideBanner()
        {
            provider.HideBanner();
        }

        public bool RewardedIsLoaded()
        {
            return provider.RewardedIsLoaded();
        }

        public bool InterstitialIsLoaded()
        {
            return provider.InterstitialIsLoaded();
        }

        public void SetUserId(string userId)
        {
            provider.SetUserId(userId);
        }

        protected void OnDestroy()
        {
            // Drops the user service subscriptions made at login.
            subscriptions.UnsubscribeAll();
        }
    }
}
