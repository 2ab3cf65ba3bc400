/*
 * Serializable result carrying the URL of a purchase confirmation page.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class PayForCustomPurchaseResult
    {
        public string purchaseConfirmationPageURL;
    }
}
