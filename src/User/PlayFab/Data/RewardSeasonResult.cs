/*
 * Token-bearing result listing the season rewards that were granted.
 */
using ElteVan.Mimicry.Seasons.Rewards;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    public class RewardSeasonResult : TokenHolder
    {
        public SeasonReward[] rewards;
    }
}
