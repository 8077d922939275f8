using System;
using System.Collections.Generic;

namespace Solbenex.Repository
{
    /// <summary>
    /// Copies of collections taken under a lock, so callers can walk them after the lock is
    /// released: converted to a base type, filtered, transformed or searched.
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// Copies the items into a new list of another type; an item that is not of that type
        /// throws InvalidCastException.
        /// </summary>
        public static List<TOut> Covariant<TIn, TOut>(this IEnumerable<TIn> items)
        {
            List<TOut> result = new List<TOut>();
            foreach (TIn item in items)
            {
                result.Add((TOut)(object)item);
            }
            return result;
        }

        /// <summary>
        /// Copies the items that match into a new list.
        /// </summary>
        public static List<T> Filter<T>(this IEnumerable<T> items, Predicate<T> match)
        {
            return Filter<T, T>(items, match);
        }

        /// <summary>
        /// Copies the items that match into a new list of another type they are cast to.
        /// </summary>
        public static List<TOut> Filter<TIn, TOut>(this IEnumerable<TIn> items, Predicate<TIn> match)
        {
            List<TOut> result = new List<TOut>();
            foreach (TIn item in items)
            {
                if (match(item))
                {
                    result.Add((TOut)(object)item);
                }
            }
            return result;
        }

        /// <summary>
        /// Converts each item into a new list. An item converted to null is left out, so a
        /// converter can drop items by returning null.
        /// </summary>
        public static List<TOut> Transform<TIn, TOut>(this IEnumerable<TIn> items, Converter<TIn, TOut> converter)
        {
            List<TOut> result = new List<TOut>();
            foreach (TIn item in items)
            {
                TOut converted = converter(item);
                if (converted != null)
                {
                    result.Add(converted);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first item that matches, or the default (null) when none does.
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
    }
}
