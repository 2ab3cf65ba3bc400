using System;
using System.Collections.Generic;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    /// <summary>
    /// Serializable class of leaderboard data.
    /// </summary>
    [Serializable]
    public class Leaderboard
    {
        public List<LeaderboardItem> top;
        public LeaderboardItem player;
    }

    /// <summary>
    /// Serializable class of leaderboard item.
    /// </summary>
    [Serializable]
    public class LeaderboardItem
    {
        /// <summary>
        /// Rank and xp as returned by the backend.
        /// </summary>
        public int rank;
        public string displayName;
        public string flag;
        public int xp;
    }
}
