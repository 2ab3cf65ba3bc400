/*
 * Serializable per-player match row: identity, level, flag, earned xp and silver, and death and
 * kill counts.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    /// <summary>
    /// Serializable class of match leaderboard item.
    /// </summary>
    [Serializable]
    public class MatchLeaderboardItem
    {
        public string playerId;
        public string nickName;
        public int level;
        public string flag;
        public int xp;
        public int silver;
        public int deathCount;
        public int killCount;
    }
}
