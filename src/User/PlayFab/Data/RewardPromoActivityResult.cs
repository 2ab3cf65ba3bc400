/*
 * Token-bearing result carrying the player reward for a promo.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class RewardPromoActivityResult : TokenHolder
    {
        public PlayerReward reward;
    }
}
