/*
 * Token-bearing result carrying the player reward granted by a referral.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class RedeemReferralResult : TokenHolder
    {
        public PlayerReward reward;
    }
}
