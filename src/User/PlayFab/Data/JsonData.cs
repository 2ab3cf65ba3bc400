/*
 * Serializable purchase details (order, package, product, time, state, token) read from a receipt
 * payload's inner json.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class JsonData
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }
}
