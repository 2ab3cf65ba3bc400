/*
 * Reads premium currency prices from a PlayFab store item's CustomData by turning it into a string
 * and parsing it into the same custom data shape that catalog items use.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    
    /// <summary>
    /// Extension methods for store item object.
    /// </summary>
    public static class StoreItemExtension
    {
        public static Dictionary<string, uint> GetPremiumVirtualCurrenciesPrices(this StoreItem item) =>
            GetCustomData(item)?.premiumVirtualCurrencyPrices;

        static CatalogItemCustomData GetCustomData(this StoreItem item) =>
            PlayFabJsonUtility.Parse<CatalogItemCustomData>(item.CustomData.ToString());
    }
}
