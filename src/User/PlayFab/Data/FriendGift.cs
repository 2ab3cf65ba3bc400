/*
 * Read-only record of a gift from a friend, holding the friend's display name and the gold and
 * silver amounts, with a short text form.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class FriendGift
    {
        private const string ChannelId = "friend_gift";

        private const string FriendKey = "friend";
        private const string GoldKey = "gold";
        private const string SilverKey = "silver";
        private const string UnityKey = "unity";
        private const string ApsKey = "aps";

        public readonly string friendDisplayName;

        public readonly int gold;
        public readonly int silver;

        public FriendGift(string friendDisplayName, int gold, int silver)
        {
            this.friendDisplayName = friendDisplayName;
            this.gold = gold;
            this.silver = silver;
        }

        /// <summary>
        /// Example: display name X, gold 5, silver 20 gives "Friend X, 5 GD, 20 SL".
        /// </summary>
        public override string ToString() => $"Friend {friendDisplayName}, {gold} GD, {silver} SL";
    }
}
