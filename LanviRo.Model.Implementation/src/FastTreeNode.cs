/*
 * A generic tree node whose children live in a FastTreeNodeCollection keyed by each child value's
 * Id. The collection sets a child's Parent on Add and clears it on Remove, which is why Parent has
 * an internal setter. Root, Depth and IsDescendantOf climb the Parent chain. IsAncestorOf and the
 * two enumerators descend through Children in the collection's order. FastTree is a root node with
 * an indented multi-line ToString.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Text;
using Solbenex.Repository;

namespace LanviRo.Model.Implementation
{
    public class FastTreeNode<T> where T : IIdHolder
    {
        /// <summary>
        /// Fixed at construction; the one-argument constructor sets it to true.
        /// </summary>
        public readonly bool Removeable;

        public FastTreeNode<T> Parent { get; internal set; }

        public FastTreeNodeCollection<T> Children { get; private set; }

        public T Value { get; private set; }

        public FastTreeNode(T nodedata)
            : this(nodedata, null, true)
        {
        }

        public FastTreeNode(T nodedata, bool removeable)
            : this(nodedata, null, removeable)
        {
        }

        /// <summary>
        /// The comparison goes to the child collection and sets the enumeration order of the
        /// children; with null, children come in the order the dictionary yields them.
        /// </summary>
        public FastTreeNode(T nodedata, Comparison<FastTreeNode<T>> comparison, bool removeable)
        {
            Children = new FastTreeNodeCollection<T>(this, comparison);
            Value = nodedata;
            Removeable = removeable;
        }

        /// <summary>
        /// Recurses up the Parent chain; a node with no parent is its own root.
        /// </summary>
        public FastTreeNode<T> Root
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.Root;
                }

                return this;
            }
        }

        /// <summary>
        /// Checks direct children by reference first, then recurses into each subtree, so its cost
        /// grows with the size of the subtree. A node is not its own ancestor.
        /// </summary>
        public bool IsAncestorOf(FastTreeNode<T> rhs)
        {
            if (Children.Contains(rhs))
            {
                return true;
            }

            foreach (FastTreeNode<T> child in Children)
            {
                if (child.IsAncestorOf(rhs))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A node is not its own descendant, and a root is never a descendant of anything.
        /// </summary>
        public bool IsDescendantOf(FastTreeNode<T> rhs)
        {
            if (Parent == null)
            {
                return false;
            }

            if (rhs == Parent)
            {
                return true;
            }

            return Parent.IsDescendantOf(rhs);
        }

        /// <summary>
        /// True for the node itself, any ancestor or any descendant, and false for siblings and
        /// cousins. FastTreeNodeCollection.Add(node, true) uses it to refuse links that would form
        /// a cycle.
        /// </summary>
        public bool DoesShareHierarchyWith(FastTreeNode<T> rhs)
        {
            if (rhs == this)
            {
                return true;
            }

            if (IsAncestorOf(rhs))
            {
                return true;
            }

            if (IsDescendantOf(rhs))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts parent links up to the root: root 0, its child 1, grandchild 2.
        /// </summary>
        public int Depth
        {
            get
            {
                int retval = 0;

                FastTreeNode<T> current = this;

                while (current.Parent != null)
                {
                    current = current.Parent;
                    ++retval;
                }

                return retval;
            }
        }

        public override string ToString()
        {
            string retval = "[" + (Value != null ? Value.ToString() : "<null>") + "] ";
            retval += "Depth=" + Depth + ", Children=" + Children.Count;

            if (this == Root)
            {
                retval += " (Root)";
            }

            return retval;
        }

        /// <summary>
        /// Post-order: each subtree comes before its own node, so the node this is called on comes
        /// last. Example: root R with children A (child C) and B, in that order, yields C, A, B, R.
        /// </summary>
        public IEnumerator<FastTreeNode<T>> GetDepthFirstEnumerator()
        {
            foreach (FastTreeNode<T> child in Children)
            {
                IEnumerator<FastTreeNode<T>> childEnumerator = child.GetDepthFirstEnumerator();
                while (childEnumerator.MoveNext())
                {
                    yield return childEnumerator.Current;
                }
            }
            yield return this;
        }

        /// <summary>
        /// Level order starting with this node. A node's children are queued before the node is
        /// yielded, so the tree must not change mid-walk if the queue is to stay consistent.
        /// </summary>
        public IEnumerator<FastTreeNode<T>> GetBreadthFirstEnumerator()
        {
            Queue<FastTreeNode<T>> queue = new Queue<FastTreeNode<T>>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                FastTreeNode<T> node = queue.Dequeue();
                foreach (FastTreeNode<T> child in node.Children)
                {
                    queue.Enqueue(child);
                }

                yield return node;
            }
        }
    }

    public class FastTree<T> : FastTreeNode<T> where T : IIdHolder
    {
        public FastTree(T nodedata)
            : base(nodedata)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            ToString(this, 0, builder);
            return builder.ToString();
        }

        /// <summary>
        /// Indents three spaces per level: root at 0, children at 3, grandchildren at 6. Every line
        /// ends in "\r\n", whatever the platform.
        /// </summary>
        private static void ToString(FastTreeNode<T> SubTree, int Level, StringBuilder stringBuilder)
        {
            string indent = string.Empty.PadLeft(Level * 3);
            stringBuilder.AppendFormat("{0}{1}\r\n", indent, SubTree.Value);
            Level++;

            foreach (FastTreeNode<T> Item in SubTree.Children)
            {
                ToString(Item, Level, stringBuilder);
            }
        }
    }
}
