/*
 * Maps the JSON in a PlayFab catalog item's CustomData to payment options, a membership and
 * premium currency prices, and uses it to classify items for Unity IAP product definitions.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using PlayFab.ClientModels;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    /// <summary>
    /// Serializable class of custom json inside catalog item data property.
    /// </summary>
    [Serializable]
    public class CatalogItemCustomData
    {
        public PaymentOption[] paymentOptions;
        public string membership;
        public Dictionary<string, uint> premiumVirtualCurrencyPrices;
    }
    
    /// <summary>
    /// Extension methods for catalog item object.
    /// </summary>
    public static class CatalogItemExtension
    {
        public static ProductDefinition ToProductDefinition(this CatalogItem item)
        {
            var id = item.ItemId;
            var type = item.GetProductType();
            return new ProductDefinition(id, type);
        }

        /// <summary>
        /// A usage count is checked first, so an item with one is Consumable even if it names a
        /// membership; otherwise a non-empty membership makes it a Subscription, and anything else
        /// is NonConsumable.
        /// </summary>
        public static ProductType GetProductType(this CatalogItem item)
        {
            if (item.Consumable.UsageCount != null) {
                return ProductType.Consumable;
            }

            if (!String.IsNullOrEmpty(item.GetMembership())) {
                return ProductType.Subscription;
            }

            return ProductType.NonConsumable;
        }

        public static string GetMembership(this CatalogItem item) => GetCustomData(item)?.membership;

        public static Dictionary<string, uint> GetPremiumVirtualCurrenciesPrices(this CatalogItem item) =>
            GetCustomData(item)?.premiumVirtualCurrencyPrices;

        /// <summary>
        /// Each accessor parses CustomData again on every call; the null-conditional callers return
        /// null when parsing yields null.
        /// </summary>
        static CatalogItemCustomData GetCustomData(this CatalogItem item) =>
            PlayFabJsonUtility.Parse<CatalogItemCustomData>(item.CustomData);
    }
}
