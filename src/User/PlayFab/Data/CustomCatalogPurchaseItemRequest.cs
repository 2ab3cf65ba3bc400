/*
 * Token-bearing request with the catalog item id and its price.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class CustomCatalogPurchaseItemRequest : TokenHolder
    {
        public string itemId;
        public Price price;
    }
}
