/*
 * Holds the children of one owner node in a dictionary keyed by each child value's Id, so sibling
 * Ids must be unique. Add, Remove and Clear set or clear each child's Parent. Each of them also
 * drops a cached ordered snapshot that GetEnumerator rebuilds on demand, either sorted by the
 * comparison or copied in dictionary order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solbenex.Repository;
using Wintellect.PowerCollections;

namespace LanviRo.Model.Implementation
{
    public class FastTreeNodeCollection<T> : IEnumerable<FastTreeNode<T>> where T : IIdHolder
    {
        public int Count
        {
            get { return nodes.Count; }
        }

        public FastTreeNode<T> Owner { get; private set; }

        /// <summary>
        /// The cached snapshot; null means GetEnumerator must rebuild it.
        /// </summary>
        IEnumerable<FastTreeNode<T>> sortedNodes;

        private readonly Dictionary<string, FastTreeNode<T>> nodes = new Dictionary<string, FastTreeNode<T>>();
        private readonly Comparison<FastTreeNode<T>> comparison;

        /// <summary>
        /// Throws KeyNotFoundException for an absent Id; TryGetValue avoids that when the Id may be
        /// missing.
        /// </summary>
        public FastTreeNode<T> this[string Id]
        {
            get { return nodes[Id]; }
        }

        public bool TryGetValue(string id, out FastTreeNode<T> node)
        {
            return nodes.TryGetValue(id, out node);
        }

        /// <summary>
        /// Internal, so only the FastTreeNode constructor creates one, always with itself as owner.
        /// </summary>
        internal FastTreeNodeCollection(FastTreeNode<T> owner, Comparison<FastTreeNode<T>> comparison)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            Owner = owner;
            this.comparison = comparison;
        }

        private void resetEnumerator()
        {
            sortedNodes = null;
        }

        public FastTreeNode<T> Add(FastTreeNode<T> rhs)
        {
            return Add(rhs, false);
        }

        /// <summary>
        /// The hierarchy check walks both up and down from the owner and runs only when check is
        /// true. A duplicate Id is reported as InvalidOperationException before Dictionary.Add
        /// could throw.
        /// </summary>
        public FastTreeNode<T> Add(FastTreeNode<T> rhs, bool check)
        {
            if (check && Owner.DoesShareHierarchyWith(rhs))
            {
                throw new InvalidOperationException("Cannot add an ancestor or descendant.");
            }

            if (Contains(rhs.Value.Id))
            {
                throw new InvalidOperationException("Already a child.");
            }

            nodes.Add(rhs.Value.Id, rhs);
            rhs.Parent = Owner;
            resetEnumerator();

            return rhs;
        }

        /// <summary>
        /// Removal is by Id, not by reference. Dictionary.Remove ignores a missing Id, but
        /// rhs.Parent is cleared either way.
        /// </summary>
        public FastTreeNode<T> Remove(FastTreeNode<T> rhs)
        {
            nodes.Remove(rhs.Value.Id);
            rhs.Parent = null;
            resetEnumerator();
            return rhs;
        }

        public bool Contains(string id)
        {
            return nodes.ContainsKey(id);
        }

        /// <summary>
        /// Tests to see if an 'rhs' node is actually a child of this node
        /// </summary>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public bool Contains(FastTreeNode<T> rhs)
        {
            // Compares by reference through the enumerator. That builds the cached snapshot if
            // needed and takes linear time, unlike the Id lookup above.
            foreach (FastTreeNode<T> node in this)
            {
                if (node == rhs)
                {
                    return true;
                }
            }

            return false;
        }

        public void Clear()
        {
            foreach (FastTreeNode<T> node in nodes.Values)
            {
                node.Parent = null;
            }

            nodes.Clear();
            resetEnumerator();
        }

        /// <summary>
        /// Copies in dictionary order, not sorted order. Example: Count 3, array length 5, index 3
        /// gives 6 &gt; 5 and throws ArgumentException.
        /// </summary>
        public void CopyTo(FastTreeNode<T>[] array, int array_index)
        {
            if (array == null)
            {
                throw new ArgumentNullException();
            }
            if (array_index < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (array_index + Count > array.Length)
            {
                throw new ArgumentException();
            }

            foreach (FastTreeNode<T> node in nodes.Values)
            {
                array[array_index++] = node;
            }
        }

        #region IEnumerable<FastTreeNode<T>, T> Members

        public IEnumerator<FastTreeNode<T>> GetEnumerator()
        {
            if (sortedNodes == null)
            {
                if (comparison != null)
                {
                    // Algorithms.Sort returns a sorted copy, so the dictionary itself is never
                    // reordered.
                    sortedNodes = Algorithms.Sort(nodes.Values, comparison);
                }
                else
                {
                    // A separate list rather than the live dictionary view, so an enumeration
                    // already running keeps its snapshot even if Add or Remove replaces the cache
                    // meanwhile.
                    List<FastTreeNode<T>> items = new List<FastTreeNode<T>>();
                    Algorithms.Copy(nodes.Values, items, 0);
                    sortedNodes = items;
                }
            }

            return sortedNodes.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
