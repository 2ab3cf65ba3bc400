// Stand-in for Clever Ads Solutions' ad impression data (plain stand-in: the values it is given).
namespace CAS
{
    public enum AdType
    {
        Banner,
        Interstitial,
        Rewarded
    }

    public enum AdNetwork
    {
        GoogleAds,
        AppLovin
    }

    public class AdMetaData
    {
        public AdType type;
        public AdNetwork network;
        public double revenue;
        public string identifier;
    }
}
