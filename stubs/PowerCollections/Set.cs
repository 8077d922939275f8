// Stands in for Wintellect PowerCollections' Set<T> (not served on NuGet): an unordered collection that holds
// each item once, kept in a framework HashSet<T>.
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public class Set<T> : ICollection<T>
    {
        private readonly HashSet<T> items;

        public Set()
            : this(EqualityComparer<T>.Default)
        {
        }

        public Set(IEqualityComparer<T> equalityComparer)
        {
            items = new HashSet<T>(equalityComparer);
        }

        public int Count
        {
            get { return items.Count; }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// An item already held (by the set's comparer) is left as it is, so the first one added stays.
        /// </summary>
        public void Add(T item)
        {
            items.Add(item);
        }

        public bool Remove(T item)
        {
            return items.Remove(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        /// <summary>
        /// A new set with the same items and comparer; later changes to either set leave the other alone.
        /// </summary>
        public Set<T> CloneContents()
        {
            Set<T> clone = new Set<T>(items.Comparer);
            clone.items.UnionWith(items);
            return clone;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
