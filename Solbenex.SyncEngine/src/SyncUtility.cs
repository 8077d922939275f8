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
    }
}
