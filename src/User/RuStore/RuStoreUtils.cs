/*
 * Store helpers: one compares the installer package name with the RuStore one, and one converts a
 * product's price to a decimal by dividing by 100.
 */
using RuStore.BillingClient;
using UnityEngine;

namespace ElteVan.Mimicry.User.RuStore
{
    public static class RuStoreUtils
    {
        public static bool IsInstalledFromRuStore()
        {
            return Application.installerName == "ru.vk.store";
        }

        public static decimal GetLocalizedPrice(this Product product)
        {
            // A null price gives 0. For example, a price of 14900 becomes 149.
            return (decimal)(product.price ?? default) / 100;
        }
    }
}
