/*
 * Serializable pointer to the current season; a number of -1 marks the off-season.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class SeasonCursor
    {
        public int index;
        public int number;
        public bool leaderboard;
        public Season season;

        public bool IsOffSeason() => number == -1;
    }
}
