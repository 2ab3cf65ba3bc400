using System.Threading.Tasks;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine.Purchasing;

namespace ElteVan.Mimicry.User.PaymentProvider
{
    /// <summary>
    /// Custom payment provider for purchasing items with non-premium currency.  
    /// </summary>
    public static class CustomVirtualCurrencyPaymentProvider
    {
        /// <summary>
        /// Purchases catalog item in shop.
        /// </summary>
        /// <param name="item">Item to purchase</param>
        /// <returns>Returns PurchaseProcessingResult.Complete after success.</returns>
        public static async Task<PurchaseProcessingResult> PurchaseItem(GameItem item)
        {
            // The price and currency sent come from the client item; the backend call result
            // supplies the rewards.
            var result = await PlayFabFunctions
                .PurchaseCustomCatalogItem(item.catalogItem.ItemId, item.price.amount, item.price.currency.code);
            EventBus.Dispatch(new ExpandedRewardsRewarded(result));
            // Complete is returned only after rewards are dispatched; failures surface as
            // exceptions instead.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Matched by item class equal to this type's name; renaming the class breaks matching.
        /// </summary>
        public static bool IsSupported(GameItem item) =>
            item.catalogItem?.ItemClass == nameof(CustomVirtualCurrencyPaymentProvider);
    }
}
