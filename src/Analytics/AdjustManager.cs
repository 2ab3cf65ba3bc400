/*
 * While the component is enabled, it listens on the event bus for successful real-money purchases
 * and passes each event's product, when present, to SendRevenueToAdjust.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Shop.Events;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Analytics
{
    public class AdjustManager : MonoBehaviour
    {
        private static readonly Logger logger = Logger.Create<AdjustManager>(LogLevel.Trace);

        /// <summary>
        /// Holds the subscription made in OnEnable so that OnDisable can release it.
        /// </summary>
        private readonly Subscriptions subscriptions = new Subscriptions();

        private void OnEnable()
        {
            // Each enable adds a new subscription, and each disable clears them all, so the
            // handler runs only while the component is active.
            subscriptions.Add(EventBus.Subscribe<PurchaseRealMoneySucceed>(OnPurchaseRealMoneySucceed));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        private void OnPurchaseRealMoneySucceed(PurchaseRealMoneySucceed e)
        {
            // Events without a product are ignored.
            if (e.product != null)
            {
                SendRevenueToAdjust(e.product);
            }
        }

        private void SendRevenueToAdjust(UnityEngine.Purchasing.Product product)
        {
        }
    }
}
