using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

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
    
        /// <summary>
        /// At most the given number of characters.
        /// </summary>
        public static string Truncate(this string value, int length)
        {
            return value == null || value.Length <= length ? value : value.Substring(0, length);
        }

        public static string CapitalizeFirstLetter(this string value)
        {
            return string.IsNullOrEmpty(value) ? value : char.ToUpperInvariant(value[0]) + value.Substring(1);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// An HTML colour such as "#7A7A7A"; an unreadable one gives white.
        /// </summary>
        public static Color ParseColor(this string value)
        {
            return ColorUtility.TryParseHtmlString(value, out var color) ? color : Color.white;
        }

        /// <summary>
        /// The enum member of that name (case ignored), or the fallback.
        /// </summary>
        public static TEnum ParseOrDefault<TEnum>(this string value, TEnum fallback) where TEnum : struct, Enum
        {
            return Enum.TryParse(value, true, out TEnum parsed) ? parsed : fallback;
        }

        /// <summary>
        /// Reads the JSON stored under the key as T; false when the key is missing or unreadable.
        /// </summary>
        public static bool TryParseJsonValue<T>(this IDictionary<string, string> dictionary, string key, out T value)
        {
            value = default;
            if (!dictionary.TryGetValue(key, out var json))
            {
                return false;
            }
            try
            {
                value = JsonConvert.DeserializeObject<T>(json);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }
}
