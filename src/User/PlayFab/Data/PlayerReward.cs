/*
 * Serializable reward of xp, silver, gold and an item id, with a compact text form.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class PlayerReward
    {
        private const string ChannelId = "reward";

        private const string GoldKey = "gold";
        private const string UnityKey = "unity";
        private const string ApsKey = "aps";

        public int xp;
        public int silver;
        public int gold;
        public string itemId;

        /// <summary>
        /// Example: gold 2, silver 50, xp 10, item "sword" gives "2 GD, 50 SL, 10 XP, sword ITEM".
        /// </summary>
        public override string ToString() => $"{gold} GD, {silver} SL, {xp} XP, {itemId} ITEM";
    }
}
