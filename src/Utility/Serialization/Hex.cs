/*
 * Formats bytes as uppercase hex pairs with no separators, e.g. {0x0A, 0xFF} gives "0AFF", and a
 * ulong as uppercase hex without leading zeros, e.g. 255 gives "FF".
 */
using System;

namespace ElteVan.Mimicry.Utility.Serialization
{
    public static class Hex
    {
        public static string ToHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }

        public static string ToHex(ulong data)
        {
            return data.ToString("X");
        }
    }
}
