/*
 * Token-bearing request selecting a season reward by track and index.
 */
using ElteVan.Mimicry.Seasons.Rewards;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    public class RewardSeasonRequest : TokenHolder
    {
        public SeasonTrack track;
        public int index;
    }
}
