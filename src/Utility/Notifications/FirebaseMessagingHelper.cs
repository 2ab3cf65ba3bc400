/*
 * Maps string notification ids to int ids. The id "season" gets a reserved number, ids made of a
 * prefix, a hyphen and a hex tail use the tail's last seven hex digits, and any other id falls
 * back to its string hash.
 */
using System;

namespace ElteVan.Mimicry.Utility.Notifications
{
    public static class FirebaseMessagingHelper
    {
        /// <summary>
        /// Seven hex digits reach at most this value, so parsed ids lie in 0..268435455, and the
        /// season id 268435456 sits just above that range.
        /// </summary>
        private const int MaxHexNotificationId = 0xFFFFFFF; // 268435455
        private const int MaxHexNotificationIdLength = 7;

        public static int GetNotificationId(string id)
        {
            switch (id) {
                case "season": {
                        return MaxHexNotificationId + 1;
                    }

                default: {
                        return TryConvertHexId(id, out var value) ? value : id.GetHashCode();
                    }
            }
        }

        private static bool TryConvertHexId(string hexId, out int value)
        {
            try {
                var separatorIndex = hexId.Split('-');
                // Zero hyphens, or more than one, skip parsing and send the id to the hash
                // fallback.
                if (separatorIndex.Length == 2) {
                    var input =  separatorIndex[1];
                    // Example: "abc-0123456789" keeps "3456789", which parses to 54880137. A tail
                    // shorter than seven characters makes Substring throw, and non-hex text makes
                    // Convert throw; both exceptions are caught and the id is hashed instead.
                    var result = input.Substring(input.Length - MaxHexNotificationIdLength);
                    value = Convert.ToInt32(result, 16);
                    return true;
                }
            }
            catch (Exception) {
                // ignored
            }

            value = default;
            return false;
        }
    }
}
