// Stands in for Wintellect PowerCollections' MultiDictionary<TKey, TValue> (not served on NuGet): a dictionary
// whose keys each hold a collection of values, kept in a framework Dictionary of Lists.
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public class MultiDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, ICollection<TValue>>>
    {
        private readonly Dictionary<TKey, List<TValue>> values = new Dictionary<TKey, List<TValue>>();
        private readonly bool allowDuplicateValues;

        /// <summary>
        /// With allowDuplicateValues false, a value already held under a key is not added to it again.
        /// </summary>
        public MultiDictionary(bool allowDuplicateValues)
        {
            this.allowDuplicateValues = allowDuplicateValues;
        }

        /// <summary>
        /// The number of keys that hold at least one value.
        /// </summary>
        public int Count
        {
            get { return values.Count; }
        }

        public ICollection<TKey> Keys
        {
            get { return values.Keys; }
        }

        /// <summary>
        /// The values under key, read live: later adds and removes show through it. A key that holds
        /// nothing gives an empty collection.
        /// </summary>
        public ICollection<TValue> this[TKey key]
        {
            get { return new ValuesForKey(this, key); }
        }

        public void Add(TKey key, TValue value)
        {
            List<TValue> list;
            if (!values.TryGetValue(key, out list))
            {
                list = new List<TValue>();
                values.Add(key, list);
            }
            if (allowDuplicateValues || !list.Contains(value))
            {
                list.Add(value);
            }
        }

        /// <summary>
        /// Removes one occurrence of value under key; a key left with no values is removed too.
        /// </summary>
        public bool Remove(TKey key, TValue value)
        {
            List<TValue> list;
            if (!values.TryGetValue(key, out list) || !list.Remove(value))
            {
                return false;
            }
            if (list.Count == 0)
            {
                values.Remove(key);
            }
            return true;
        }

        public bool Remove(TKey key)
        {
            return values.Remove(key);
        }

        public bool ContainsKey(TKey key)
        {
            return values.ContainsKey(key);
        }

        public void Clear()
        {
            values.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, ICollection<TValue>>> GetEnumerator()
        {
            foreach (KeyValuePair<TKey, List<TValue>> pair in values)
            {
                yield return new KeyValuePair<TKey, ICollection<TValue>>(pair.Key, new ValuesForKey(this, pair.Key));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private sealed class ValuesForKey : ICollection<TValue>
        {
            private readonly MultiDictionary<TKey, TValue> owner;
            private readonly TKey key;

            public ValuesForKey(MultiDictionary<TKey, TValue> owner, TKey key)
            {
                this.owner = owner;
                this.key = key;
            }

            private List<TValue> Current
            {
                get
                {
                    List<TValue> list;
                    return owner.values.TryGetValue(key, out list) ? list : new List<TValue>();
                }
            }

            public int Count
            {
                get { return Current.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public void Add(TValue item)
            {
                owner.Add(key, item);
            }

            public bool Remove(TValue item)
            {
                return owner.Remove(key, item);
            }

            public void Clear()
            {
                owner.Remove(key);
            }

            public bool Contains(TValue item)
            {
                return Current.Contains(item);
            }

            public void CopyTo(TValue[] array, int arrayIndex)
            {
                Current.CopyTo(array, arrayIndex);
            }

            public IEnumerator<TValue> GetEnumerator()
            {
                return Current.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
