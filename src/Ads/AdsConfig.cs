/*
 * Serializable ad settings, used as inspector defaults or loaded through the user service.
 * AdsProvider traces most of the fields each time it receives a config.
 */
using System;

namespace ElteVan.Mimicry.Ads
{
    [Serializable]
    public class AdsConfig
    {
        public float periodInterstitial;
        public float periodInterstitialIOS;
        public string[] excludePlacements;
        public bool bannerEnabled;
        public bool rewardOfferEnabled;
        public float offerInterval;
        public float offerDuration;
    }
}
