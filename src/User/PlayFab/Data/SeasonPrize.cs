/*
 * Serializable season number and rank of a season prize, with a text form such as "Season 3, Rank
 * 12".
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class SeasonPrize
    {
        private const string ChannelId = "season_prize";

        private const string SeasonKey = "season";
        private const string RankKey = "rank";
        private const string UnityKey = "unity";
        private const string ApsKey = "aps";

        public int season;
        public int rank;

        public override string ToString() => $"Season {season}, Rank {rank}";
    }
}
