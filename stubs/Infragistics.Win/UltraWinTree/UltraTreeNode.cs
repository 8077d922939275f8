// Stand-in for Infragistics.Win.UltraWinTree.UltraTreeNode (NetAdvantage WinForms): a tree node with a
// key, child nodes, images, check state and per-node settings. Each node owns a WinForms TreeNode that
// shows it in the UltraTree's TreeView while the node is visible; hidden nodes keep their place here.
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTree
{
    [Serializable]
    public class UltraTreeNode : SubObjectBase, ISerializable
    {
        private readonly NodeHost host;
        private readonly TreeNodesCollection nodes;
        private string key;
        private bool visible = true;
        private bool expanded;
        private CheckState checkedState = CheckState.Unchecked;
        private Override nodeOverride;
        private ImagesCollection leftImages;

        public UltraTreeNode()
        {
            host = new NodeHost(this);
            nodes = new TreeNodesCollection(this);
            Enabled = true;
        }

        /// <summary>
        /// Rebuilds a node from the state GetObjectData wrote: key, text, visibility, expansion
        /// and check state. Child nodes, Tag and overrides are not written.
        /// </summary>
        protected UltraTreeNode(SerializationInfo info, StreamingContext context) : this()
        {
            Key = info.GetString("Key");
            host.Text = info.GetString("Text");
            visible = info.GetBoolean("Visible");
            expanded = info.GetBoolean("Expanded");
            checkedState = (CheckState)info.GetInt32("CheckedState");
            host.Checked = checkedState == CheckState.Checked;
        }

        #region Properties

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                host.Name = value ?? string.Empty;
            }
        }

        public string Text
        {
            get { return host.Text; }
            set { host.Text = value; }
        }

        /// <summary>
        /// Hiding a node takes it, with its children, out of the TreeView; showing it puts it back
        /// at its place.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                TreeNodesCollection collection = ParentNodesCollection;
                if (collection != null)
                {
                    UltraTree tree = Control;
                    tree?.BeginSync();
                    try
                    {
                        collection.SyncView();
                    }
                    finally
                    {
                        tree?.EndSync();
                    }
                }
            }
        }

        /// <summary>
        /// Collapsing raises the tree's BeforeCollapse, which may refuse it.
        /// </summary>
        public bool Expanded
        {
            get { return expanded; }
            set
            {
                UltraTree tree = Control;
                if (expanded != value)
                {
                    if (!value && tree != null && !tree.RaiseBeforeCollapse(this))
                    {
                        return;
                    }
                    expanded = value;
                }
                tree?.BeginSync();
                try
                {
                    ApplyExpansion(false);
                }
                finally
                {
                    tree?.EndSync();
                }
                tree?.RefreshNode(this);
            }
        }

        public TreeNodesCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// The parent node; null for a root node or a node not in a tree.
        /// </summary>
        public UltraTreeNode Parent
        {
            get { return ParentNodesCollection?.OwnerNode; }
        }

        /// <summary>
        /// The collection holding this node, or null.
        /// </summary>
        public TreeNodesCollection ParentNodesCollection { get; internal set; }

        /// <summary>
        /// The tree this node is in, or null.
        /// </summary>
        internal UltraTree Control
        {
            get { return ParentNodesCollection?.Tree; }
        }

        /// <summary>
        /// Depth below the root nodes, which are level 0.
        /// </summary>
        public int Level
        {
            get
            {
                UltraTreeNode parent = Parent;
                return parent == null ? 0 : parent.Level + 1;
            }
        }

        public bool IsActive
        {
            get
            {
                UltraTree tree = Control;
                return tree != null && tree.ActiveNode == this;
            }
        }

        /// <summary>
        /// Marks the node selected; the TreeView highlights the tree's active node.
        /// </summary>
        public bool Selected { get; set; }

        public bool IsEditing
        {
            get { return host.IsEditing; }
        }

        /// <summary>
        /// Setting a new state raises the tree's AfterCheck.
        /// </summary>
        public CheckState CheckedState
        {
            get { return checkedState; }
            set
            {
                if (checkedState == value)
                {
                    return;
                }
                checkedState = value;
                UltraTree tree = Control;
                if (tree != null)
                {
                    tree.SetChecked(this, value == CheckState.Checked);
                }
                else
                {
                    host.Checked = value == CheckState.Checked;
                }
            }
        }

        /// <summary>
        /// This node's own settings, made on first use.
        /// </summary>
        public Override Override
        {
            get
            {
                if (nodeOverride == null)
                {
                    Override = new Override();
                }
                return nodeOverride;
            }
            set
            {
                if (nodeOverride != null)
                {
                    nodeOverride.Changed -= OnOverrideChanged;
                }
                nodeOverride = value;
                if (value != null)
                {
                    value.Changed += OnOverrideChanged;
                }
                Control?.RefreshNode(this);
            }
        }

        /// <summary>
        /// Images shown left of the text; the first one is shown.
        /// </summary>
        public ImagesCollection LeftImages
        {
            get
            {
                if (leftImages == null)
                {
                    leftImages = new ImagesCollection(() => Control?.RefreshNode(this));
                }
                return leftImages;
            }
        }

        public VAlign RightImagesAlignment { get; set; }

        public AllowCellEdit AllowCellEdit { get; set; }

        /// <summary>
        /// A disabled node cannot be made active.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The data item bound to this node, if any.
        /// </summary>
        public object DataKey { get; set; }

        /// <summary>
        /// The node shown just above this one, or null.
        /// </summary>
        public UltraTreeNode PrevVisibleNode
        {
            get
            {
                UltraTreeNode sibling = VisibleSibling(-1);
                if (sibling == null)
                {
                    return Parent;
                }
                while (sibling.expanded)
                {
                    UltraTreeNode last = sibling.LastVisibleChild();
                    if (last == null)
                    {
                        break;
                    }
                    sibling = last;
                }
                return sibling;
            }
        }

        /// <summary>
        /// The node shown just below this one, or null.
        /// </summary>
        public UltraTreeNode NextVisibleNode
        {
            get
            {
                if (expanded)
                {
                    foreach (UltraTreeNode child in nodes)
                    {
                        if (child.visible)
                        {
                            return child;
                        }
                    }
                }
                for (UltraTreeNode node = this; node != null; node = node.Parent)
                {
                    UltraTreeNode next = node.VisibleSibling(1);
                    if (next != null)
                    {
                        return next;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Methods

        public void BeginEdit()
        {
            Control?.BeginEdit(this);
        }

        /// <summary>
        /// Expands this node and every node below it.
        /// </summary>
        public void ExpandAll()
        {
            Expanded = true;
            foreach (UltraTreeNode child in nodes)
            {
                child.ExpandAll();
            }
        }

        /// <summary>
        /// Collapses this node and every node below it.
        /// </summary>
        public void CollapseAll()
        {
            foreach (UltraTreeNode child in nodes)
            {
                child.CollapseAll();
            }
            Expanded = false;
        }

        /// <summary>
        /// Takes the node out of its collection.
        /// </summary>
        public void Remove()
        {
            ParentNodesCollection?.Remove(this);
        }

        /// <summary>
        /// Moves this node just before or after the target node, into the target's collection.
        /// </summary>
        public void Reposition(UltraTreeNode target, NodePosition position)
        {
            TreeNodesCollection collection = target?.ParentNodesCollection;
            if (target == this || collection == null)
            {
                return;
            }
            UltraTree tree = collection.Tree;
            tree?.BeginSync();
            try
            {
                ParentNodesCollection?.Detach(this);
                int index = collection.IndexOf(target);
                collection.Insert(position == NodePosition.Next ? index + 1 : index, this);
            }
            finally
            {
                tree?.EndSync();
            }
        }

        /// <summary>
        /// Scrolls the tree so the node shows, when its parents are expanded.
        /// </summary>
        public void BringIntoView()
        {
            BringIntoView(false);
        }

        /// <summary>
        /// Scrolls the tree so the node shows; with expandParentNodes the collapsed parents are
        /// expanded first, else a node under a collapsed parent is left as it is.
        /// </summary>
        public void BringIntoView(bool expandParentNodes)
        {
            for (UltraTreeNode parent = Parent; parent != null; parent = parent.Parent)
            {
                if (!parent.expanded)
                {
                    if (!expandParentNodes)
                    {
                        return;
                    }
                    parent.Expanded = true;
                }
            }
            if (host.TreeView != null)
            {
                host.EnsureVisible();
            }
        }

        /// <summary>
        /// Writes key, text, visibility, expansion and check state.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Key", key);
            info.AddValue("Text", host.Text);
            info.AddValue("Visible", visible);
            info.AddValue("Expanded", expanded);
            info.AddValue("CheckedState", (int)checkedState);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

        #endregion

        #region Internals

        /// <summary>
        /// The WinForms node that shows this node.
        /// </summary>
        internal TreeNode Host
        {
            get { return host; }
        }

        internal Override PeekOverride
        {
            get { return nodeOverride; }
        }

        internal ImagesCollection PeekLeftImages
        {
            get { return leftImages; }
        }

        /// <summary>
        /// Records an expand or collapse the user made in the TreeView.
        /// </summary>
        internal void SetExpandedFromView(bool value)
        {
            expanded = value;
        }

        internal void SetCheckedFromView(bool value)
        {
            checkedState = value ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// Puts the expanded state on the TreeNode, and with deep on those of the children too.
        /// </summary>
        internal void ApplyExpansion(bool deep)
        {
            if (deep)
            {
                foreach (UltraTreeNode child in nodes)
                {
                    if (child.visible)
                    {
                        child.ApplyExpansion(true);
                    }
                }
            }
            if (expanded && !host.IsExpanded && host.Nodes.Count > 0)
            {
                host.Expand();
            }
            else if (!expanded && host.IsExpanded)
            {
                host.Collapse();
            }
        }

        /// <summary>
        /// Called once the node is in a collection, to show its settings in the tree.
        /// </summary>
        internal void OnAttached()
        {
            UltraTree tree = Control;
            if (tree != null)
            {
                tree.RefreshSubtree(this);
            }
        }

        private void OnOverrideChanged(object sender, EventArgs e)
        {
            UltraTree tree = Control;
            if (tree != null)
            {
                tree.OnOverrideSettingsChanged();
                tree.RefreshNode(this);
            }
        }

        private UltraTreeNode VisibleSibling(int step)
        {
            TreeNodesCollection collection = ParentNodesCollection;
            if (collection == null)
            {
                return null;
            }
            for (int i = collection.IndexOf(this) + step; i >= 0 && i < collection.Count; i += step)
            {
                if (collection[i].visible)
                {
                    return collection[i];
                }
            }
            return null;
        }

        private UltraTreeNode LastVisibleChild()
        {
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                if (nodes[i].visible)
                {
                    return nodes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The WinForms node shown for an UltraTreeNode, pointing back to it.
        /// </summary>
        [Serializable]
        internal sealed class NodeHost : TreeNode
        {
            internal NodeHost(UltraTreeNode owner)
            {
                Owner = owner;
            }

            internal UltraTreeNode Owner { get; }
        }

        #endregion
    }
}
