// Stands in for Wintellect PowerCollections' Algorithms (not served on NuGet): the static helpers the code
// calls, sorting and copying any sequence.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wintellect.PowerCollections
{
    public static class Algorithms
    {
        /// <summary>
        /// Returns a new array of the items in comparison order; items that compare equal keep their order.
        /// </summary>
        public static T[] Sort<T>(IEnumerable<T> collection, Comparison<T> comparison)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            if (comparison == null) throw new ArgumentNullException("comparison");
            return collection.OrderBy(item => item, Comparer<T>.Create(comparison)).ToArray();
        }

        /// <summary>
        /// Writes the items into dest from destIndex on, overwriting what is there and growing dest past its
        /// end. For example, three items copied to index 0 of an empty list give a list of three.
        /// </summary>
        public static void Copy<T>(IEnumerable<T> source, IList<T> dest, int destIndex)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (dest == null) throw new ArgumentNullException("dest");
            if (destIndex < 0 || destIndex > dest.Count) throw new ArgumentOutOfRangeException("destIndex");
            foreach (T item in source)
            {
                if (destIndex < dest.Count)
                    dest[destIndex] = item;
                else
                    dest.Add(item);
                destIndex++;
            }
        }
    }
}
