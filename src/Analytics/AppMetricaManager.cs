/*
 * Reports to AppMetrica outside the provider list. While enabled, it listens for real-money
 * purchases and passes each purchased product to a revenue method. Two static helpers send ad
 * revenue built from CAS impression data and a preloading status event. OnEnable subscribes and
 * OnDisable releases, so enable/disable cycles do not stack handlers.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.Shop.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Io.AppMetrica;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Purchasing;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Analytics
{
    public class AppMetricaManager : MonoBehaviour
    {
        private readonly Subscriptions subscriptions = new();
        private static readonly Logger logger = Logger.Create<AppMetricaManager>();

        private void OnEnable()
        {
            subscriptions.Add(Utility.Events.EventBus.Subscribe<PurchaseRealMoneySucceed>(e =>
            {
                SendRevenueToAppMetrica(e.product);
            }));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        private void SendRevenueToAppMetrica(Product product)
        {
        }

        public static void SendAdRevenueToAppMetrica(CAS.AdMetaData info)
        {
            // Revenue is tagged as USD; the ad network enum is sent by name and the ad unit by its
            // identifier.
            var r = new AdRevenue(info.revenue, "USD")
            {
                AdNetwork = info.network.ToString(),
                AdUnitId = info.identifier
            };
            AppMetrica.ReportAdRevenue(r);

            logger.Log("SendAdRevenueToAppMetrica", r.AdNetwork, info.revenue, r.Currency);
        }

        public static void SendPreloadingStatus(AndroidAssetPackStatus status, string error = null)
        {
            // The status name is the only key and the error text is its value, so a call with no
            // error sends that key mapped to null in the JSON.
            var dict = new Dictionary<string, object>
            {
                { status.ToString(), error },
            };
            AppMetrica.ReportEvent("preloading", JsonConvert.SerializeObject(dict));
            
            logger.Log("SendPreloadingStatus", status, error);
        }
    }
}
