using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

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

        [OverloadResolutionPriority(-1)]
        public static bool TryGetFirst<T>(this IEnumerable<T> items, Predicate<T> predicate, out T found)
        {
            return items.TryGetFirst(item => predicate(item), out found);
        }

        public static bool TryGetLast<T>(this IList<T> items, out T found)
        {
            found = items.Count > 0 ? items[items.Count - 1] : default;
            return items.Count > 0;
        }

        /// <summary>
        /// A random item of a non-empty sequence.
        /// </summary>
        public static T Random<T>(this IEnumerable<T> items)
        {
            var list = items as IList<T> ?? items.ToList();
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// A random item, or the default value for an empty sequence.
        /// </summary>
        public static T RandomOrDefault<T>(this IEnumerable<T> items)
        {
            var list = items as IList<T> ?? items.ToList();
            return list.Count == 0 ? default : list.Random();
        }

        /// <summary>
        /// Count distinct items in random order, by a partial Fisher-Yates shuffle of a copy.
        /// </summary>
        public static IEnumerable<T> RandomFisherYates<T>(this IEnumerable<T> items, int count)
        {
            var copy = items.ToList();
            count = Math.Min(count, copy.Count);
            for (var i = 0; i < count; i++)
            {
                var j = UnityEngine.Random.Range(i, copy.Count);
                (copy[i], copy[j]) = (copy[j], copy[i]);
            }
            return copy.Take(count);
        }

        /// <summary>
        /// The component nearest to the position, or null for an empty sequence.
        /// </summary>
        public static T GetNearest<T>(this IEnumerable<T> items, UnityEngine.Vector3 position) where T : UnityEngine.Component
        {
            return items.OrderBy(item => (item.transform.position - position).sqrMagnitude).FirstOrDefault();
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Runs the action on every item; a failing item goes to the error handler and the rest go on.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action, Action<Exception> onError)
        {
            foreach (var item in items)
            {
                try
                {
                    action(item);
                }
                catch (Exception e)
                {
                    onError(e);
                }
            }
        }

        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
        {
            return items.DistinctBy(keySelector);
        }

        public static HashSet<TKey> ToHashSet<T, TKey>(this IEnumerable<T> items, Func<T, TKey> selector)
        {
            return new HashSet<TKey>(items.Select(selector));
        }

        /// <summary>
        /// Destroys every object of the sequence.
        /// </summary>
        public static void DestroyAll<T>(this IEnumerable<T> items) where T : UnityEngine.Object
        {
            foreach (var item in items.ToList())
            {
                UnityEngine.Object.Destroy(item);
            }
        }
    }
}
