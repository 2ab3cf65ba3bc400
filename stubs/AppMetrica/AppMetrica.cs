// Stand-in for the AppMetrica SDK (plain stand-in: keeps the configuration, events, environment values
// and ad revenues it is given).
using System.Collections.Generic;

namespace Io.AppMetrica
{
    public static class AppMetrica
    {
        public static readonly List<(string name, string json)> Events = new List<(string, string)>();
        public static readonly Dictionary<string, string> AppEnvironment = new Dictionary<string, string>();
        public static readonly List<AdRevenue> AdRevenues = new List<AdRevenue>();

        public static AppMetricaConfig Config { get; private set; }

        /// <summary>
        /// Only stores the config, where the AppMetrica SDK starts tracking with it.
        /// </summary>
        public static void Activate(AppMetricaConfig config) => Config = config;

        public static void ReportEvent(string message) => ReportEvent(message, null);

        public static void ReportEvent(string message, string json)
        {
            // Events are only recorded here, where the SDK sends them.
            lock (Events) Events.Add((message, json));
        }

        public static void PutAppEnvironmentValue(string key, string value)
        {
            lock (AppEnvironment) AppEnvironment[key] = value;
        }

        public static void ReportAdRevenue(AdRevenue adRevenue)
        {
            lock (AdRevenues) AdRevenues.Add(adRevenue);
        }
    }

    public class AppMetricaConfig
    {
        public readonly string ApiKey;
        public bool? FirstActivationAsUpdate;

        public AppMetricaConfig(string apiKey) => ApiKey = apiKey;
    }

    public class AdRevenue
    {
        public double Revenue;
        public string Currency;
        public string AdNetwork;
        public string AdUnitId;

        public AdRevenue(double revenue, string currency)
        {
            Revenue = revenue;
            Currency = currency;
        }
    }
}
