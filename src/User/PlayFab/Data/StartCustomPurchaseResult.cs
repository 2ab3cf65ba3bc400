/*
 * Serializable result with the new order id and its payment options.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class StartCustomPurchaseResult
    {
        public string orderId;
        public PaymentOption[] paymentOptions;
    }
}
