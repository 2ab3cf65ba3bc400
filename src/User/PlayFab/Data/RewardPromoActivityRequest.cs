/*
 * Token-bearing request naming the promo whose activity is rewarded.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class RewardPromoActivityRequest : TokenHolder
    {
        public string promo;
    }
}
