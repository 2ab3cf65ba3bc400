/*
 * Token-bearing request naming the catalog item id to consume.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class CustomCatalogConsumeItemRequest : TokenHolder
    {
        public string itemId;
    }
}
