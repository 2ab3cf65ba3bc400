/*
 * Formats and parses timestamps in UTC with the invariant culture, converting to and from local
 * time at the edges.
 */
using System;
using System.Globalization;

namespace ElteVan.Mimicry.Utility
{
    public static class Timestamp
    {
        /// <summary>
        /// The time part has no colons between hours, minutes and seconds.
        /// </summary>
        public const string TimeFormat    = "yyyy-MM-ddTHHmmss";   // Time yyyy-MM-dd'T'HHmmss
        public const string DateFormat    = "yyyy-MM-dd";          // Date yyyy-MM-dd
        /// <summary>
        /// The trailing Z is literal text, and it holds because values are converted to UTC before
        /// formatting.
        /// </summary>
        public const string IsoFormat     = "yyyy-MM-ddTHH:mm:ss.fffZ"; // Date-time https://en.wikipedia.org/wiki/ISO_8601
        public const string LogFormat     = "yyyy-MM-dd HH:mm:ss.fff";

        public static string Now(string format)
        {
            return DateTime.UtcNow.ToString(format, CultureInfo.InvariantCulture);
        }

        public static DateTime ParseLocal(string timestamp, string format)
        {
            // Parses the text as UTC through DateTimeHelper, then converts it to local time.
            return DateTimeHelper.ParseUtc(timestamp, format).ToLocalTime();
        }

        public static string ToTimestamp(this DateTime localTime, string format)
        {
            // ToUniversalTime treats an Unspecified Kind as local and leaves a Utc value
            // unchanged.
            return localTime.ToUniversalTime().ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
