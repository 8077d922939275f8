// Stands in for Wintellect PowerCollections' OrderedSet<T> (not served on NuGet): a collection that holds each
// item once and enumerates in comparer order, kept in a framework SortedSet<T>.
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public class OrderedSet<T> : ICollection<T>
    {
        private readonly SortedSet<T> items;

        public OrderedSet()
            : this(Comparer<T>.Default)
        {
        }

        public OrderedSet(IComparer<T> comparer)
        {
            items = new SortedSet<T>(comparer);
        }

        public OrderedSet(IEnumerable<T> collection)
            : this()
        {
            items.UnionWith(collection);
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
        /// PowerCollections' OrderedSet.Add returns a bool and replaces an existing equal item with
        /// the new one; here Add returns nothing, and SortedSet.Add leaves the existing item in
        /// place.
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
