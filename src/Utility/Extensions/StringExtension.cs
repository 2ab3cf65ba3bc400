using System;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Decodes Base64 in the standard or the URL-safe alphabet, with or without padding.
        /// </summary>
        public static byte[] FromBase64(this string value)
        {
            var normalized = value.Trim().Replace('-', '+').Replace('_', '/').TrimEnd('=');
            normalized = normalized.PadRight(normalized.Length + (4 - normalized.Length % 4) % 4, '=');
            return Convert.FromBase64String(normalized);
        }

        /// <summary>
        /// Puts the text on one line for the log.
        /// </summary>
        public static string ToLogString(this string value)
        {
            return value == null ? "null" : string.Join(" ", value.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
