// Stand-in for Infragistics.Win.UltraWinTree.UltraTree (NetAdvantage WinForms): a tree of
// UltraTreeNodes with keys, an active node, per-level settings, check boxes and label editing. It is
// a WinForms TreeView: the nodes' TreeNodes are shown in it, and the TreeView's selection, expand,
// check, label-edit and drag events are raised as this tree's events. A node is activated when the
// left button is pressed on it; double clicks and getting focus neither expand nor activate nodes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    public class UltraTree : TreeView, ISupportInitialize
    {
        private const int WM_LBUTTONDBLCLK = 0x0203;

        private readonly TreeNodesCollection nodes;
        private readonly OverridesCollection nodeLevelOverrides;
        private readonly TreeColumnSettings columnSettings = new TreeColumnSettings();
        private readonly Dictionary<Image, int> imageIndexes = new Dictionary<Image, int>();
        private ImageList images;
        private UltraTreeNode activeNode;
        private UIElementBorderStyle borderStyle;
        private Color nodeConnectorColor;
        private Override treeOverride;
        private Appearance appearance;
        private UltraTreeNode editRequested;
        private UltraTreeNode hoveredNode;
        private TreeNode refusedOnPress;
        private int syncDepth;
        private int checkDepth;
        private bool doubleClicking;
        private bool initializing;

        public UltraTree()
        {
            nodes = new TreeNodesCollection(this);
            nodeLevelOverrides = new OverridesCollection(OnOverrideChanged);
            HideSelection = false;
            // Editing starts only through BeginEdit; other edits are refused in OnBeforeLabelEdit.
            base.LabelEdit = true;
        }

        #region Events

        /// <summary>
        /// Before a node becomes the active node; Cancel keeps the current one.
        /// </summary>
        public event BeforeNodeChangedEventHandler BeforeActivate;

        public event AfterNodeChangedEventHandler AfterActivate;

        /// <summary>
        /// Before a node collapses, by the user or by code; Cancel keeps it expanded.
        /// </summary>
        public new event BeforeNodeChangedEventHandler BeforeCollapse;

        /// <summary>
        /// After a node's check state changed, by the user or by code.
        /// </summary>
        public new event AfterNodeChangedEventHandler AfterCheck;

        public event ValidateLabelEditEventHandler ValidateLabelEdit;

        /// <summary>
        /// When the user starts dragging nodes.
        /// </summary>
        public event EventHandler SelectionDragStart;

        /// <summary>
        /// When the mouse leaves a node's row or the tree.
        /// </summary>
        public event UIElementEventHandler MouseLeaveElement;

        #endregion

        #region Properties

        public new TreeNodesCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// The node the user or code activated, shown selected. Setting it raises BeforeActivate,
        /// which may refuse, then AfterActivate; setting null clears it the same way.
        /// </summary>
        public UltraTreeNode ActiveNode
        {
            get { return activeNode; }
            set
            {
                if (value == activeNode)
                {
                    return;
                }
                var before = new CancelableNodeEventArgs(value);
                OnBeforeActivate(before);
                if (before.Cancel)
                {
                    return;
                }
                activeNode = value;
                BeginSync();
                EndSync();
                RefreshAllNodes();
                OnAfterActivate(new NodeEventArgs(value));
            }
        }

        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    Appearance = new Appearance();
                }
                return appearance;
            }
            set
            {
                appearance = AppearanceLink.Swap(appearance, value, OnAppearanceChanged);
                ApplyAppearance();
            }
        }

        /// <summary>
        /// Settings for every node; a node's own and its level's settings come first.
        /// </summary>
        public Override Override
        {
            get
            {
                if (treeOverride == null)
                {
                    Override = new Override();
                }
                return treeOverride;
            }
            set
            {
                if (treeOverride != null)
                {
                    treeOverride.Changed -= OnOverrideChanged;
                }
                treeOverride = value;
                if (value != null)
                {
                    value.Changed += OnOverrideChanged;
                }
                OnOverrideChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Settings per level: the first for the root nodes, the next for their children, and so on.
        /// </summary>
        public OverridesCollection NodeLevelOverrides
        {
            get { return nodeLevelOverrides; }
        }

        public TreeColumnSettings ColumnSettings
        {
            get { return columnSettings; }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                if (value == UIElementBorderStyle.None)
                {
                    base.BorderStyle = System.Windows.Forms.BorderStyle.None;
                }
                else if (value == UIElementBorderStyle.Solid)
                {
                    base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                }
            }
        }

        /// <summary>
        /// Scroll bars show when the nodes do not fit, whatever the setting.
        /// </summary>
        public new Scrollbar Scrollable { get; set; }

        public DefaultableBoolean DrawsFocusRect { get; set; }

        public int ExpansionIndicatorPadding { get; set; }

        public Size ExpansionIndicatorSize { get; set; }

        public HideExpansionIndicators HideExpansionIndicators { get; set; }

        public Color ImageTransparentColor { get; set; }

        /// <summary>
        /// Colour of the lines joining nodes; a see-through colour keeps the TreeView's.
        /// </summary>
        public Color NodeConnectorColor
        {
            get { return nodeConnectorColor; }
            set
            {
                nodeConnectorColor = value;
                if (value.A == 255)
                {
                    LineColor = value;
                }
            }
        }

        public DefaultableBoolean UseFlatMode { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The node with the key anywhere in the tree, hidden or not, or null.
        /// </summary>
        public UltraTreeNode GetNodeByKey(string key)
        {
            return Find(nodes, key);
        }

        /// <summary>
        /// The node shown at the point, in client coordinates, or null.
        /// </summary>
        public UltraTreeNode GetNodeFromPoint(Point point)
        {
            return GetNodeFromPoint(point.X, point.Y);
        }

        public UltraTreeNode GetNodeFromPoint(int x, int y)
        {
            return OwnerOf(GetNodeAt(x, y));
        }

        public new void ExpandAll()
        {
            foreach (UltraTreeNode node in nodes)
            {
                node.ExpandAll();
            }
        }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            RefreshAllNodes();
        }

        #endregion

        #region Raising events

        private void OnBeforeActivate(CancelableNodeEventArgs e)
        {
            if (e.TreeNode != null && !e.TreeNode.Enabled)
            {
                e.Cancel = true;
            }
            BeforeActivate?.Invoke(this, e);
        }

        private void OnAfterActivate(NodeEventArgs e)
        {
            AfterActivate?.Invoke(this, e);
        }

        /// <summary>
        /// The user changed the selection in the TreeView: that is an activation.
        /// </summary>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            if (syncDepth == 0 && e.Node != null && e.Node == refusedOnPress)
            {
                e.Cancel = true;
            }
            else if (syncDepth == 0 && e.Action != TreeViewAction.Collapse)
            {
                UltraTreeNode node = OwnerOf(e.Node);
                if (node != activeNode)
                {
                    var before = new CancelableNodeEventArgs(node);
                    OnBeforeActivate(before);
                    e.Cancel = before.Cancel;
                }
            }
            base.OnBeforeSelect(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (syncDepth == 0 && e.Action != TreeViewAction.Collapse)
            {
                UltraTreeNode node = OwnerOf(e.Node);
                if (node != activeNode)
                {
                    activeNode = node;
                    RefreshAllNodes();
                    OnAfterActivate(new NodeEventArgs(node));
                }
            }
            base.OnAfterSelect(e);
        }

        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            if (syncDepth == 0)
            {
                UltraTreeNode node = OwnerOf(e.Node);
                if (doubleClicking || (node != null && !RaiseBeforeCollapse(node)))
                {
                    e.Cancel = true;
                }
            }
            base.OnBeforeCollapse(e);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // A double click does not toggle a node; the forms decide that themselves.
            if (syncDepth == 0 && doubleClicking)
            {
                e.Cancel = true;
            }
            base.OnBeforeExpand(e);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            if (syncDepth == 0)
            {
                UltraTreeNode node = OwnerOf(e.Node);
                if (node != null)
                {
                    node.SetExpandedFromView(false);
                    RefreshNode(node);
                    // A collapsed parent hides the active node: the TreeView shows no selection then.
                    BeginSync();
                    EndSync();
                }
            }
            base.OnAfterCollapse(e);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            if (syncDepth == 0)
            {
                UltraTreeNode node = OwnerOf(e.Node);
                if (node != null)
                {
                    node.SetExpandedFromView(true);
                    RefreshNode(node);
                    BeginSync();
                    EndSync();
                }
            }
            base.OnAfterExpand(e);
        }

        /// <summary>
        /// The user ticked a check box.
        /// </summary>
        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            if (checkDepth == 0)
            {
                UltraTreeNode node = OwnerOf(e.Node);
                if (node != null)
                {
                    node.SetCheckedFromView(e.Node.Checked);
                    AfterCheck?.Invoke(this, new NodeEventArgs(node));
                }
            }
            base.OnAfterCheck(e);
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            if (editRequested == null || editRequested.Host != e.Node)
            {
                e.CancelEdit = true;
            }
            base.OnBeforeLabelEdit(e);
        }

        /// <summary>
        /// The typed text goes through ValidateLabelEdit and becomes the node text unless cancelled.
        /// An edit ended without new text changes nothing.
        /// </summary>
        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            UltraTreeNode node = OwnerOf(e.Node);
            editRequested = null;
            // The text is put on the node below, after validation, not by the TreeView.
            e.CancelEdit = true;
            base.OnAfterLabelEdit(e);
            if (node == null || e.Label == null)
            {
                return;
            }
            var args = new ValidateLabelEditEventArgs(node, e.Label);
            ValidateLabelEdit?.Invoke(this, args);
            if (args.StayInEditMode)
            {
                BeginInvoke(new MethodInvoker(() => BeginEdit(node)));
            }
            else if (!args.Cancel)
            {
                node.Text = args.LabelEditText;
            }
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            SelectionDragStart?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A left press on a node's row activates it before the MouseDown handlers run; a press on
        /// its expand indicator or check box does not.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            refusedOnPress = null;
            if (e.Button == MouseButtons.Left)
            {
                TreeViewHitTestInfo hit = HitTest(e.X, e.Y);
                const TreeViewHitTestLocations notActivating = TreeViewHitTestLocations.PlusMinus | TreeViewHitTestLocations.StateImage;
                if (hit.Node != null && (hit.Location & notActivating) != 0)
                {
                    refusedOnPress = hit.Node;
                }
                else if (hit.Node != null && SelectedNode != hit.Node)
                {
                    SelectedNode = hit.Node;
                    if (SelectedNode != hit.Node)
                    {
                        refusedOnPress = hit.Node;
                    }
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// The TreeView may select the pressed node on release; a node refused on the press, or
        /// pressed on its expand indicator or check box, stays unselected without asking the
        /// handlers again.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            refusedOnPress = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            UltraTreeNode node = GetNodeFromPoint(e.X, e.Y);
            if (node != hoveredNode)
            {
                UltraTreeNode left = hoveredNode;
                hoveredNode = node;
                if (left != null)
                {
                    MouseLeaveElement?.Invoke(this, new UIElementEventArgs(left));
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hoveredNode = null;
            MouseLeaveElement?.Invoke(this, new UIElementEventArgs(null));
            base.OnMouseLeave(e);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg != WM_LBUTTONDBLCLK)
            {
                base.WndProc(ref m);
                return;
            }
            doubleClicking = true;
            try
            {
                base.WndProc(ref m);
            }
            finally
            {
                doubleClicking = false;
            }
        }

        /// <summary>
        /// Getting focus activates nothing; a node the TreeView selects then is put back.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            BeginSync();
            try
            {
                base.OnGotFocus(e);
            }
            finally
            {
                EndSync();
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            RefreshAllNodes();
        }

        #endregion

        #region Internals used by nodes and collections

        /// <summary>
        /// The TreeView's own collection, holding the TreeNodes of the visible root nodes.
        /// </summary>
        internal TreeNodeCollection ViewNodes
        {
            get { return base.Nodes; }
        }

        /// <summary>
        /// Starts a change made by code: TreeView events it causes are not passed on, and at the
        /// end the TreeView's selection is set back to the active node.
        /// </summary>
        internal void BeginSync()
        {
            syncDepth++;
        }

        internal void EndSync()
        {
            if (--syncDepth > 0)
            {
                return;
            }
            syncDepth++;
            try
            {
                TreeNode wanted = activeNode != null && IsShown(activeNode) ? activeNode.Host : null;
                if (SelectedNode != wanted)
                {
                    SelectedNode = wanted;
                }
            }
            finally
            {
                syncDepth--;
            }
        }

        /// <summary>
        /// Raises BeforeCollapse; false when a handler refused.
        /// </summary>
        internal bool RaiseBeforeCollapse(UltraTreeNode node)
        {
            var e = new CancelableNodeEventArgs(node);
            BeforeCollapse?.Invoke(this, e);
            return !e.Cancel;
        }

        internal void SetChecked(UltraTreeNode node, bool value)
        {
            checkDepth++;
            try
            {
                node.Host.Checked = value;
            }
            finally
            {
                checkDepth--;
            }
            AfterCheck?.Invoke(this, new NodeEventArgs(node));
        }

        internal void BeginEdit(UltraTreeNode node)
        {
            if (!LabelEditAllowed(node) || node.Host.TreeView != this)
            {
                return;
            }
            editRequested = node;
            node.Host.BeginEdit();
        }

        /// <summary>
        /// A node leaving the tree takes the active node with it when it is, or holds, that node.
        /// </summary>
        internal void OnNodeRemoving(UltraTreeNode node)
        {
            for (UltraTreeNode n = activeNode; n != null; n = n.Parent)
            {
                if (n == node)
                {
                    activeNode = null;
                    break;
                }
            }
            if (editRequested == node)
            {
                editRequested = null;
            }
            if (hoveredNode == node)
            {
                hoveredNode = null;
            }
        }

        internal void OnOverrideSettingsChanged()
        {
            bool checkBoxes = HasCheckBoxes(treeOverride);
            foreach (Override levelOverride in nodeLevelOverrides)
            {
                checkBoxes |= HasCheckBoxes(levelOverride);
            }
            checkBoxes |= AnyNodeHasCheckBoxes(nodes);
            if (CheckBoxes != checkBoxes)
            {
                BeginSync();
                try
                {
                    CheckBoxes = checkBoxes;
                    RestoreChecks(nodes);
                }
                finally
                {
                    EndSync();
                }
            }
        }

        internal void RefreshSubtree(UltraTreeNode node)
        {
            RefreshNode(node);
            foreach (UltraTreeNode child in node.Nodes)
            {
                RefreshSubtree(child);
            }
            if (HasCheckBoxes(node.PeekOverride) && !CheckBoxes)
            {
                OnOverrideSettingsChanged();
            }
            if (node.Host.Checked != (node.CheckedState == CheckState.Checked))
            {
                checkDepth++;
                try
                {
                    node.Host.Checked = node.CheckedState == CheckState.Checked;
                }
                finally
                {
                    checkDepth--;
                }
            }
        }

        /// <summary>
        /// Shows the node's image, colours and font from its LeftImages and its settings: its own
        /// override first, then its level's, then the tree's.
        /// </summary>
        internal void RefreshNode(UltraTreeNode node)
        {
            if (initializing)
            {
                return;
            }
            Image image = null;
            ImagesCollection left = node.PeekLeftImages;
            if (left != null)
            {
                foreach (object item in left)
                {
                    image = Appearance.AsImage(item);
                    if (image != null)
                    {
                        break;
                    }
                }
            }
            Image expandedImage = null, nodeImage = null, activeImage = null;
            Color fore = Color.Empty, back = Color.Empty;
            Font font = null;
            foreach (Override o in OverridesFor(node))
            {
                Appearance na = o.PeekNodeAppearance;
                if (na != null)
                {
                    nodeImage = nodeImage ?? na.GetImage();
                    if (fore.IsEmpty)
                    {
                        fore = na.ForeColor;
                    }
                    if (back.IsEmpty)
                    {
                        back = na.BackColor;
                    }
                    if (font == null)
                    {
                        Font resolved = na.ResolveFont(Font);
                        font = resolved != Font ? resolved : null;
                    }
                }
                expandedImage = expandedImage ?? o.PeekExpandedNodeAppearance?.GetImage();
                activeImage = activeImage ?? o.PeekActiveNodeAppearance?.GetImage();
            }
            image = image ?? (node.Expanded ? expandedImage : null) ?? nodeImage;
            if (node == activeNode && activeImage != null)
            {
                image = activeImage;
            }

            TreeNode host = node.Host;
            host.ForeColor = fore;
            host.BackColor = back.A == 255 ? back : Color.Empty;
            if (!Equals(host.NodeFont, font))
            {
                host.NodeFont = font;
            }
            int index = IndexOfImage(image);
            if (host.ImageIndex != index)
            {
                host.ImageIndex = index;
            }
            if (host.SelectedImageIndex != index)
            {
                host.SelectedImageIndex = index;
            }
        }

        #endregion

        #region Helpers

        private static UltraTreeNode OwnerOf(TreeNode treeNode)
        {
            return (treeNode as UltraTreeNode.NodeHost)?.Owner;
        }

        private static UltraTreeNode Find(TreeNodesCollection collection, string key)
        {
            foreach (UltraTreeNode node in collection)
            {
                if (node.Key == key)
                {
                    return node;
                }
                UltraTreeNode found = Find(node.Nodes, key);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// True when the node is in the TreeView and every parent is expanded.
        /// </summary>
        private bool IsShown(UltraTreeNode node)
        {
            if (node.Host.TreeView != this)
            {
                return false;
            }
            for (UltraTreeNode parent = node.Parent; parent != null; parent = parent.Parent)
            {
                if (!parent.Expanded)
                {
                    return false;
                }
            }
            return true;
        }

        private bool LabelEditAllowed(UltraTreeNode node)
        {
            foreach (Override o in OverridesFor(node))
            {
                if (o.LabelEdit != DefaultableBoolean.Default)
                {
                    return o.LabelEdit == DefaultableBoolean.True;
                }
            }
            return false;
        }

        private IEnumerable<Override> OverridesFor(UltraTreeNode node)
        {
            if (node.PeekOverride != null)
            {
                yield return node.PeekOverride;
            }
            int level = node.Level;
            if (level < nodeLevelOverrides.Count)
            {
                yield return nodeLevelOverrides[level];
            }
            if (treeOverride != null)
            {
                yield return treeOverride;
            }
        }

        private static bool HasCheckBoxes(Override o)
        {
            return o != null && o.NodeStyle == NodeStyle.CheckBox;
        }

        private static bool AnyNodeHasCheckBoxes(TreeNodesCollection collection)
        {
            foreach (UltraTreeNode node in collection)
            {
                if (HasCheckBoxes(node.PeekOverride) || AnyNodeHasCheckBoxes(node.Nodes))
                {
                    return true;
                }
            }
            return false;
        }

        private void RestoreChecks(TreeNodesCollection collection)
        {
            checkDepth++;
            try
            {
                foreach (UltraTreeNode node in collection)
                {
                    node.Host.Checked = node.CheckedState == CheckState.Checked;
                    RestoreChecks(node.Nodes);
                }
            }
            finally
            {
                checkDepth--;
            }
        }

        /// <summary>
        /// The index of the image in the tree's image list, added on first use. Nodes without an
        /// image get the blank image at index 0.
        /// </summary>
        private int IndexOfImage(Image image)
        {
            if (image == null)
            {
                return images == null ? -1 : 0;
            }
            if (images == null)
            {
                images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
                images.Images.Add(new Bitmap(16, 16));
                ImageList = images;
            }
            int index;
            if (!imageIndexes.TryGetValue(image, out index))
            {
                images.Images.Add(image);
                index = images.Images.Count - 1;
                imageIndexes[image] = index;
            }
            return index;
        }

        private void RefreshAllNodes()
        {
            foreach (UltraTreeNode node in nodes)
            {
                RefreshSubtree(node);
            }
        }

        private void OnOverrideChanged(object sender, EventArgs e)
        {
            OnOverrideSettingsChanged();
            RefreshAllNodes();
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            ApplyAppearance();
        }

        private void ApplyAppearance()
        {
            // The TreeView cannot show a see-through background, so such a colour is not applied.
            AppearanceLink.ApplyTo(this, appearance, false);
        }

        #endregion
    }

    /// <summary>
    /// The per-level settings of a tree: the first applies to the root nodes.
    /// </summary>
    public class OverridesCollection : IEnumerable<Override>
    {
        private readonly List<Override> items = new List<Override>();
        private readonly EventHandler changed;

        internal OverridesCollection(EventHandler changed)
        {
            this.changed = changed;
        }

        internal int Count
        {
            get { return items.Count; }
        }

        internal Override this[int level]
        {
            get { return items[level]; }
        }

        public void Add(Override levelOverride)
        {
            items.Add(levelOverride);
            levelOverride.Changed += changed;
            changed(this, EventArgs.Empty);
        }

        public IEnumerator<Override> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// How the tree's node text cells are edited and tabbed through.
    /// </summary>
    public class TreeColumnSettings
    {
        public AllowCellEdit AllowCellEdit { get; set; }

        public TabNavigation TabNavigation { get; set; }
    }
}
