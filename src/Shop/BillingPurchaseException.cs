using ElteVan.Mimicry.Utility.Localization;
using UnityEngine.Purchasing;

namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// A store purchase that failed, keyed by the store's failure reason.
    /// </summary>
    public class BillingPurchaseException : EnumLocalizedException<PurchaseFailureReason>
    {
        public BillingPurchaseException(PurchaseFailureReason error) : base(error)
        {
        }
    }
}
