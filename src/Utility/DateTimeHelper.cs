/*
 * Parses timestamps in an exact format with invariant culture, reading zone-less input as UTC and
 * returning UTC values; TryParseUtc reports failure instead of throwing.
 */
using System;
using System.Globalization;

namespace ElteVan.Mimicry.Utility
{
	public static class DateTimeHelper
	{
		public static bool TryParseUtc(string timestamp, string format, out DateTime result)
		{
			return DateTime.TryParseExact(
				timestamp,
				format,
				CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
				out result);
		}

		public static DateTime ParseUtc(string timestamp, string format)
		{
			return DateTime.ParseExact(
				timestamp, 
				format,
				CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}
	}
}
