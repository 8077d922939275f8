using System;
using System.Collections.Generic;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// List helpers the folder caches use.
    /// </summary>
    internal static class CollectionExtensions
    {
        /// <summary>
        /// Returns the first item the predicate accepts, or the default value.
        /// </summary>
        public static T Find<T>(this IEnumerable<T> items, Predicate<T> match)
        {
            foreach (T item in items)
            {
                if (match(item))
                {
                    return item;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Removes every item the predicate accepts and returns how many were removed.
        /// </summary>
        public static int RemoveIf<T>(this List<T> items, Predicate<T> match)
        {
            return items.RemoveAll(match);
        }
    }
}
