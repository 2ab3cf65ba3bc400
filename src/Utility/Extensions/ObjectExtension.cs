using System;
using System.Collections.Generic;
using System.Linq;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Runs the action on the value and returns the value, for use inside an expression.
        /// </summary>
        public static T Also<T>(this T value, Action<T> action)
        {
            action(value);
            return value;
        }

        /// <summary>
        /// A value for a log line: a type prints its display name, null prints "null".
        /// </summary>
        public static string GetDisplayValue<T>(this T value)
        {
            return value switch
            {
                null => "null",
                Type type => type.GetDisplayName(),
                _ => value.ToString()
            };
        }

        /// <summary>
        /// A type's name with its generic arguments, e.g. "CachedObservable<Int32>".
        /// </summary>
        public static string GetDisplayName(this Type type)
        {
            if (!type.IsGenericType)
            {
                return type.Name;
            }

            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0)
            {
                name = name.Substring(0, tick);
            }
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetDisplayName)) + ">";
        }

        /// <summary>
        /// Reads the value under the key as T; false when the key is missing or holds another type.
        /// </summary>
        public static bool TryCastValue<TKey, T>(this IDictionary<TKey, object> dictionary, TKey key, out T value)
        {
            if (key != null && dictionary.TryGetValue(key, out var stored) && stored is T cast)
            {
                value = cast;
                return true;
            }

            value = default;
            return false;
        }
    }
}
