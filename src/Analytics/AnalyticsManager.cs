/*
 * Turns game events into analytics calls. The process-wide instance, once initialized, builds its
 * provider list and subscribes to event bus messages. Each message becomes a named event or
 * property that is sent to every provider in list order. Initialize runs only once, so the
 * provider set is fixed from then on, and the logging provider is added every time it runs.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.Ads.Events;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Shop.Events;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Photon.Pun;

namespace ElteVan.Mimicry.Analytics
{
    public class AnalyticsManager
    {
        /// <summary>
        /// Created when the type is first used. Events are forwarded only after Initialize, because
        /// that is where the subscriptions are made.
        /// </summary>
        public static AnalyticsManager Instance { get; } = new();
        private static readonly Logger logger = Logger.Create<AnalyticsManager>();

        private readonly List<IAnalyticsProvider> providers = new();

        private const string ParameterItemValue = "item_value";

        private bool isInitialized;

        public void Initialize(bool useUnity, bool useAppMetrica)
        {
            if (isInitialized)
            {
                return;
            }

            // When enabled, the AppMetrica provider goes before the logging provider, so each
            // event reaches it first.
            if (useAppMetrica)
            {
                providers.Add(new AppMetricaAnalyticsProvider());
            }
            providers.Add(new LoggerAnalyticsProvider());

            // A UserEvent dispatched anywhere arrives with its optional value; a UserProperty
            // arrives as a name/value pair.
            EventBus.Subscribe<UserEvent>(LogUserEvent);
            EventBus.Subscribe<UserProperty>(LogUserProperty);

            EventBus.Subscribe<StatisticsShown>(e =>
            {
                LogEvent("statistics_shown");
            });

            EventBus.Subscribe<PurchaseSucceed>(e =>
            {
                LogUserEvent("purchase", e.productName);
            });

            EventBus.Subscribe<PurchaseRealMoneySucceed>(e =>
            {
                LogUserEvent("purchase_real", e.productId);
            });

            // Only the master client reports round ends, so a round shared by several clients is
            // logged once rather than once per client.
            EventBus.Subscribe<RoundFinished>(e =>
            {
                if (PhotonNetwork.IsMasterClient)
                {
                    LogUserEvent("round_finished", e.reason.ToString());
                }
            });


            EventBus.Subscribe<RewardedAdSucceed>(e =>
            {
                LogEvent("ad_rewarded",
                    new Parameter("PlacementName", e.placement.PlacementName),
                    new Parameter("RewardName", e.placement.RewardName)
                );
            });

            // Set only after all subscriptions are made, so the guard above blocks a second pass
            // that would subscribe every handler again.
            isInitialized = true;

            logger.Log("Initialized");
        }

        private void LogUserEvent(UserEvent args)
        {
            // A null value sends the bare event name. Any other value, for example
            // UserEvent("level", 3), becomes a single item_value=3 parameter.
            if (args.value != null)
            {
                LogUserEvent(args.name, args.value);
            }
            else
            {
                LogEvent(args.name);
            }
        }

        private void LogUserEvent(string name, object itemValue)
        {
            LogEvent(name, new Parameter(ParameterItemValue, itemValue));
        }

        private void LogUserProperty(UserProperty args)
        {
            LogProperty(args.name, args.value);
        }

        /// <summary>
        /// With params, callers may pass no parameters, and providers then receive an empty array.
        /// </summary>
        private void LogEvent(string name, params Parameter[] parameters)
        {
            foreach (var provider in providers)
            {
                provider.LogEvent(name, parameters);
            }
        }

        private void LogProperty(string name, object value)
        {
            foreach (var provider in providers)
            {
                provider.LogProperty(name, value);
            }
        }
    }
}
