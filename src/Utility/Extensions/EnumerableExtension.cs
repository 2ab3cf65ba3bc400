using System;
using System.Collections.Generic;
using System.Linq;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// The first item that matches, with false when none does.
        /// </summary>
        public static bool TryGetFirst<T>(this IEnumerable<T> items, Func<T, bool> predicate, out T found)
        {
            foreach (var item in items)
            {
                if (predicate(item))
                {
                    found = item;
                    return true;
                }
            }

            found = default;
            return false;
        }

        /// <summary>
        /// The items joined with the separator.
        /// </summary>
        public static string ToString<T>(this IEnumerable<T> items, string separator)
        {
            return string.Join(separator, items);
        }

        /// <summary>
        /// A random item of a non-empty array.
        /// </summary>
        public static T Random<T>(this T[] items)
        {
            return items[UnityEngine.Random.Range(0, items.Length)];
        }
    }
}
