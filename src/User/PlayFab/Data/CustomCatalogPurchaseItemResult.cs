/*
 * Token-bearing result listing expanded rewards granted for a purchased item.
 */
using System;
using ElteVan.Mimicry.Seasons.Rewards;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class CustomCatalogPurchaseItemResult : TokenHolder
    {
        public ExpandedReward[] rewards;
    }
}
