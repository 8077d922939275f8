// Stand-in for Infragistics.Win.UltraWinTree.Override (NetAdvantage WinForms): settings for the
// nodes of a tree, of one level, or of one node (appearances, node style, label editing). A node
// takes each setting from its own override first, then its level's, then the tree's.
using System;

namespace Infragistics.Win.UltraWinTree
{
    public class Override
    {
        private Appearance nodeAppearance;
        private Appearance activeNodeAppearance;
        private Appearance expandedNodeAppearance;
        private NodeStyle nodeStyle;
        private DefaultableBoolean labelEdit;

        /// <summary>
        /// Raised when a setting that changes how nodes look or behave is changed.
        /// </summary>
        internal event EventHandler Changed;

        public Appearance NodeAppearance
        {
            get
            {
                if (nodeAppearance == null)
                {
                    NodeAppearance = new Appearance();
                }
                return nodeAppearance;
            }
            set
            {
                nodeAppearance = AppearanceLink.Swap(nodeAppearance, value, OnAppearanceChanged);
                OnChanged();
            }
        }

        /// <summary>
        /// How the active node looks; its Image replaces the node's image while active.
        /// </summary>
        public Appearance ActiveNodeAppearance
        {
            get
            {
                if (activeNodeAppearance == null)
                {
                    ActiveNodeAppearance = new Appearance();
                }
                return activeNodeAppearance;
            }
            set
            {
                activeNodeAppearance = AppearanceLink.Swap(activeNodeAppearance, value, OnAppearanceChanged);
                OnChanged();
            }
        }

        /// <summary>
        /// How an expanded node looks; its Image replaces the node's image while expanded.
        /// </summary>
        public Appearance ExpandedNodeAppearance
        {
            get
            {
                if (expandedNodeAppearance == null)
                {
                    ExpandedNodeAppearance = new Appearance();
                }
                return expandedNodeAppearance;
            }
            set
            {
                expandedNodeAppearance = AppearanceLink.Swap(expandedNodeAppearance, value, OnAppearanceChanged);
                OnChanged();
            }
        }

        public NodeStyle NodeStyle
        {
            get { return nodeStyle; }
            set { nodeStyle = value; OnChanged(); }
        }

        /// <summary>
        /// Whether the node text may be edited; left at Default, editing is off.
        /// </summary>
        public DefaultableBoolean LabelEdit
        {
            get { return labelEdit; }
            set { labelEdit = value; OnChanged(); }
        }

        public SelectType SelectionType { get; set; }

        /// <summary>
        /// Space above each node, in pixels.
        /// </summary>
        public int NodeSpacingBefore { get; set; }

        public DefaultableBoolean HotTracking { get; set; }

        public CellClickAction CellClickAction { get; set; }

        /// <summary>
        /// The appearances without creating them, for reading.
        /// </summary>
        internal Appearance PeekNodeAppearance
        {
            get { return nodeAppearance; }
        }

        internal Appearance PeekActiveNodeAppearance
        {
            get { return activeNodeAppearance; }
        }

        internal Appearance PeekExpandedNodeAppearance
        {
            get { return expandedNodeAppearance; }
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
