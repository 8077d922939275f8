/*
 * Adapts a non-generic IList to IList<T> by passing every call through to it, so a change through
 * either view shows in the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// Typed view over an untyped list, without copying it: reads cast each element to T, writes
    /// go straight to the wrapped list.
    /// </summary>
    public class IListWrapper<T> : IList<T>
    {
        private readonly IList list;

        public IListWrapper(IList list)
        {
            // Rejecting null here keeps every later member from failing with a less clear
            // NullReferenceException.
            if (list == null)
                throw new ArgumentNullException("list");
            this.list = list;
        }

        public T this[int index]
        {
            // An element that is not a T throws InvalidCastException only when it is read, not
            // when the wrapper is made.
            get { return (T)list[index]; }
            set { list[index] = value; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return list.IsReadOnly; }
        }

        public int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            list.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public void Add(T item)
        {
            list.Add(item);
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(T item)
        {
            return list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Built from IndexOf and RemoveAt so it can report whether anything was removed; only the
        /// first equal element goes.
        /// </summary>
        public bool Remove(T item)
        {
            int index = list.IndexOf(item);
            if (index < 0)
                return false;
            list.RemoveAt(index);
            return true;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Casts lazily, so a wrong-typed element throws only when enumeration reaches it.
            foreach (object item in list)
                yield return (T)item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic path returns the list's own enumerator, with no casts.
            return list.GetEnumerator();
        }
    }
}
