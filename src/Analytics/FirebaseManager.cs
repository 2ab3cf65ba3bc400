/*
 * Reports one ad impression to Firebase Analytics as an ad_impression event. It maps CAS ad
 * metadata to the source, unit, format and value parameters, with the platform fixed to CAS and
 * the currency fixed to USD.
 */
using CAS;
using Firebase.Analytics;

namespace ElteVan.Mimicry.Analytics
{
    public static class FirebaseManager
    {
        public static void SendAdRevenueToFirebase(AdMetaData info)
        {
            Firebase.Analytics.Parameter[] ad_data = {
                new Firebase.Analytics.Parameter("ad_platform", "CAS"),
                new Firebase.Analytics.Parameter("ad_source", info.network.ToString()),
                new Firebase.Analytics.Parameter("ad_unit_name", info.identifier),
                new Firebase.Analytics.Parameter("ad_format", info.type.ToString()),
                new Firebase.Analytics.Parameter("value", info.revenue),
                new Firebase.Analytics.Parameter("currency", "USD")
            };
            FirebaseAnalytics.LogEvent("ad_impression", ad_data);
        }
    }
}
