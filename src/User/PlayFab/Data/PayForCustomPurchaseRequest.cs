/*
 * Request pairing an order id with a chosen payment provider and currency.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class PayForCustomPurchaseRequest
    {
        public string orderId;
        public string providerName;
        public string currency;
    }
}
