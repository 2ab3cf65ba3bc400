/*
 * Referral settings: a cap on referrer rewards, plus the rewards for the referrer and the referred
 * player.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class ReferralConfig
    {
        public int maxReferrerRewardCount;
        public PlayerReward referrerReward;
        public PlayerReward referralReward;
    }
}
