using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class ValueExtension
    {
        public static int Round(this float value)
        {
            return (int)Math.Round(value);
        }

        /// <summary>
        /// The largest power of ten not above the value, e.g. 345 gives 100; 0 and less give 0.
        /// </summary>
        public static float TruncatePow10(this float value)
        {
            return value < 1f ? 0f : (float)Math.Pow(10, Math.Floor(Math.Log10(value)));
        }

        /// <summary>
        /// Maps the value from the range inMin..inMax onto outMin..outMax.
        /// </summary>
        public static float Scale(this float value, float inMin, float inMax, float outMin, float outMax)
        {
            return outMin + (value - inMin) / (inMax - inMin) * (outMax - outMin);
        }

        /// <summary>
        /// Maps the value from the range inMin..inMax onto outMin..outMax (output range first).
        /// </summary>
        public static float CalculateRatio(this float value, float outMin, float outMax, float inMin, float inMax)
        {
            return value.Scale(inMin, inMax, outMin, outMax);
        }

        public static bool IsInRange(this float value, float min, float max)
        {
            return value >= min && value <= max;
        }

        public static bool TryGetValue<T>(this T? nullable, out T value) where T : struct
        {
            value = nullable.GetValueOrDefault();
            return nullable.HasValue;
        }

        /// <summary>
        /// The attribute of the enum member's field, or null.
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this Enum value) where TAttribute : Attribute
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<TAttribute>();
        }

        public static Vector3 ChangeZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }

        public static Vector2 ChangeX(this Vector2 vector, float x)
        {
            return new Vector2(x, vector.y);
        }

        public static Vector2 AddY(this Vector2 vector, float y)
        {
            return new Vector2(vector.x, vector.y + y);
        }

        public static Vector3 FlipX(this Vector3 vector)
        {
            return new Vector3(-vector.x, vector.y, vector.z);
        }

        public static Vector3 FlipY(this Vector3 vector)
        {
            return new Vector3(vector.x, -vector.y, vector.z);
        }

        /// <summary>
        /// "hh:mm:ss", hours counted past a day.
        /// </summary>
        public static string ToTimerString(this TimeSpan time)
        {
            return $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}";
        }

        /// <summary>
        /// Days and hours left of a season, e.g. "12d 5h"; a past finish reads "0d 0h".
        /// </summary>
        public static string ToSeasonTimerString(this TimeSpan time)
        {
            return time < TimeSpan.Zero ? "0d 0h" : $"{time.Days}d {time.Hours}h";
        }

        /// <summary>
        /// A chest's unlock time, e.g. "3h 30m" or "45m".
        /// </summary>
        public static string ToChestUnlockString(this TimeSpan time)
        {
            return time.TotalHours >= 1 ? $"{(int)time.TotalHours}h {time.Minutes}m" : $"{time.Minutes}m";
        }

        /// <summary>
        /// "m:ss".
        /// </summary>
        public static string ToDeathmatchTimerString(this TimeSpan time)
        {
            return $"{(int)time.TotalMinutes}:{time.Seconds:00}";
        }
    }
}
