/*
 * Serializable request naming the item id that starts a custom purchase.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class StartCustomPurchaseRequest
    {
        public string itemId;
    }
}
