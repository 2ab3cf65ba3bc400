/*
 * Serializable season: finish time, a rank-range prize table and rewards.
 */
using System;
using ElteVan.Mimicry.Seasons.Rewards;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class Season
    {
        public DateTime finishTime;
        public PrizeTableItem[] prizeTable;
        public SeasonRewards rewards;

        /// <summary>
        /// Uses the last row's upper bound as the count: rows 1–3 then 4–10 give 10, and a null or
        /// empty table gives 0.
        /// </summary>
        public int GetPrizeCount()
        {
            if (prizeTable == null || prizeTable.Length == 0) {
                return 0;
            }

            return prizeTable[^1].to;
        }
    }

    [Serializable]
    public class PrizeTableItem
    {
        public int from;
        public int to;
        public PlayerReward reward;
        public string[] items;
    }
}
