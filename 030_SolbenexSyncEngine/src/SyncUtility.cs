using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace Solbenex.SyncEngine {
    /// <summary>
    /// List helpers the planner and the conflict resolution use on the change lists of a plan.
    /// </summary>
    static class SyncUtility {
        /// <summary>
        /// The index of the first item the predicate accepts, or -1 when none does.
        /// </summary>
        public static int Find<T>(this IList<T> items, Predicate<T> match) {
            for (int i = 0; i < items.Count; i++) {
                if (match(items[i])) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Moves the item at oldIndex to newIndex; the items in between shift by one.
        /// </summary>
        public static void MoveElement<T>(this ObservableCollection<T> items, int oldIndex, int newIndex) {
            items.Move(oldIndex, newIndex);
        }

        public static List<TOut> Transform<TIn, TOut>(this IEnumerable<TIn> items, Converter<TIn, TOut> converter) {
            return CollectionExtension.Transform(items, converter);
        }

        public static IList<T> Filter<T>(this IEnumerable<T> items, Predicate<T> match) {
            return CollectionExtension.Filter(items, match);
        }

        public static IEnumerable<TOut> Covariant<TIn, TOut>(this IEnumerable<TIn> items) {
            return CollectionExtension.Covariant<TIn, TOut>(items);
        }
    }
}
