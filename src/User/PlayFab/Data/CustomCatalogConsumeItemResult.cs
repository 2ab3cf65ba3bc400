/*
 * Token-bearing result listing expanded rewards granted for a consumed item.
 */
using System;
using ElteVan.Mimicry.Seasons.Rewards;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class CustomCatalogConsumeItemResult : TokenHolder
    {
        public ExpandedReward[] rewards;
    }
}
