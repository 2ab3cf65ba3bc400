/*
 * Token-bearing request naming the referrer for a referral redemption.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class RedeemReferralRequest : TokenHolder
    {
        public string referrerId;
    }
}
