// Stand-in for Infragistics.Win.UltraWinTree.TreeNodesCollection (NetAdvantage WinForms): the child
// nodes of a tree or of a node. It keeps every node, visible or not, and mirrors the visible ones, in
// order, into the WinForms TreeNodeCollection that shows them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    public class TreeNodesCollection : IEnumerable<UltraTreeNode>
    {
        private readonly List<UltraTreeNode> items = new List<UltraTreeNode>();
        private readonly UltraTree ownerTree;
        private readonly UltraTreeNode ownerNode;

        internal TreeNodesCollection(UltraTree ownerTree)
        {
            this.ownerTree = ownerTree;
        }

        internal TreeNodesCollection(UltraTreeNode ownerNode)
        {
            this.ownerNode = ownerNode;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public UltraTreeNode this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// The node of this collection with the given key, or null when there is none.
        /// </summary>
        public UltraTreeNode this[string key]
        {
            get { return items.Find(n => n.Key == key); }
        }

        public bool Exists(string key)
        {
            return this[key] != null;
        }

        public void Add(UltraTreeNode node)
        {
            Insert(items.Count, node);
        }

        public void AddRange(UltraTreeNode[] nodes)
        {
            UltraTree tree = Tree;
            tree?.BeginSync();
            try
            {
                foreach (UltraTreeNode node in nodes)
                {
                    Insert(items.Count, node);
                }
            }
            finally
            {
                tree?.EndSync();
            }
        }

        /// <summary>
        /// Puts the node at the index; a node held by another collection moves here.
        /// </summary>
        public void Insert(int index, UltraTreeNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }
            UltraTree tree = Tree;
            tree?.BeginSync();
            try
            {
                if (node.ParentNodesCollection != null)
                {
                    node.ParentNodesCollection.Detach(node);
                }
                items.Insert(Math.Min(index, items.Count), node);
                node.ParentNodesCollection = this;
                SyncView();
                node.OnAttached();
            }
            finally
            {
                tree?.EndSync();
            }
        }

        /// <summary>
        /// Takes the node out of the tree. If it or one of its children was the active node, the
        /// tree is left with no active node.
        /// </summary>
        public void Remove(UltraTreeNode node)
        {
            if (!items.Contains(node))
            {
                return;
            }
            UltraTree tree = Tree;
            tree?.BeginSync();
            try
            {
                tree?.OnNodeRemoving(node);
                Detach(node);
            }
            finally
            {
                tree?.EndSync();
            }
        }

        public void Clear()
        {
            UltraTree tree = Tree;
            tree?.BeginSync();
            try
            {
                foreach (UltraTreeNode node in items.ToArray())
                {
                    tree?.OnNodeRemoving(node);
                    Detach(node);
                }
            }
            finally
            {
                tree?.EndSync();
            }
        }

        /// <summary>
        /// Enumerates a copy, so the loop may remove the node it is on.
        /// </summary>
        public IEnumerator<UltraTreeNode> GetEnumerator()
        {
            return ((IEnumerable<UltraTreeNode>)items.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal int IndexOf(UltraTreeNode node)
        {
            return items.IndexOf(node);
        }

        /// <summary>
        /// The tree this collection belongs to, or null while it is not in one.
        /// </summary>
        internal UltraTree Tree
        {
            get { return ownerTree ?? ownerNode.Control; }
        }

        /// <summary>
        /// The node whose children these are; null for the tree's root nodes.
        /// </summary>
        internal UltraTreeNode OwnerNode
        {
            get { return ownerNode; }
        }

        internal void Detach(UltraTreeNode node)
        {
            items.Remove(node);
            node.ParentNodesCollection = null;
            SyncView();
        }

        /// <summary>
        /// Makes the WinForms collection hold the visible nodes' TreeNodes, in this collection's
        /// order, and restores their expanded state.
        /// </summary>
        internal void SyncView()
        {
            TreeNodeCollection view = ownerTree != null ? ownerTree.ViewNodes : ownerNode.Host.Nodes;
            int shown = 0;
            foreach (UltraTreeNode node in items)
            {
                if (!node.Visible)
                {
                    continue;
                }
                TreeNode host = node.Host;
                if (shown >= view.Count || view[shown] != host)
                {
                    if (host.Parent != null || host.TreeView != null)
                    {
                        host.Remove();
                    }
                    view.Insert(shown, host);
                }
                shown++;
            }
            while (view.Count > shown)
            {
                view.RemoveAt(view.Count - 1);
            }
            foreach (UltraTreeNode node in items)
            {
                if (node.Visible)
                {
                    node.ApplyExpansion(true);
                }
            }
            if (ownerNode != null)
            {
                ownerNode.ApplyExpansion(false);
            }
        }
    }
}
