// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabControl (NetAdvantage WinForms), its
// selection event and style enumerations: tabs in the order of Tabs, each showing its page. It is a
// WinForms TabControl; the pages added to its Controls are shown only through the tabs naming them,
// in the tabs' order, and hidden tabs leave the TabControl.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabControl
{
    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

    public class SelectedTabChangedEventArgs : EventArgs
    {
        public SelectedTabChangedEventArgs(UltraTab previousSelectedTab, UltraTab tab)
        {
            PreviousSelectedTab = previousSelectedTab;
            Tab = tab;
        }

        public UltraTab PreviousSelectedTab { get; }

        public UltraTab Tab { get; }
    }

    /// <summary>
    /// How the keyboard moves between tabs; the designers set plain numbers, kept as given.
    /// </summary>
    public enum NavigationStyle
    {
        Default = 0
    }

    /// <summary>
    /// Look of the tabs; the designers set plain numbers, kept as given.
    /// </summary>
    public enum UltraTabControlStyle
    {
        Default = 0
    }

    public class UltraTabControl : TabControl, ISupportInitialize
    {
        private readonly UltraTabsCollection tabs;
        private Appearance appearance;
        private Appearance selectedTabAppearance;
        private Appearance clientAreaAppearance;
        private UltraTab lastSelected;
        private bool acceptPages;
        private bool rebuilding;
        private Size tabSize;

        public UltraTabControl()
        {
            tabs = new UltraTabsCollection(this);
            UseAppStyling = true;
        }

        /// <summary>
        /// Raised when another tab is selected, by the user or by code.
        /// </summary>
        public event SelectedTabChangedEventHandler SelectedTabChanged;

        public UltraTabsCollection Tabs
        {
            get { return tabs; }
        }

        /// <summary>
        /// The selected tab; a hidden or disabled tab cannot be selected.
        /// </summary>
        public new UltraTab SelectedTab
        {
            get { return TabOf(base.SelectedTab); }
            set
            {
                if (value?.TabPage != null && value.Visible && TabPages.Contains(value.TabPage))
                {
                    base.SelectedTab = value.TabPage;
                }
            }
        }

        /// <summary>
        /// Tab size; when set, all tabs take this size.
        /// </summary>
        public Size TabSize
        {
            get { return tabSize; }
            set
            {
                tabSize = value;
                if (!value.IsEmpty)
                {
                    SizeMode = TabSizeMode.Fixed;
                    ItemSize = value;
                }
            }
        }

        public new Appearance Appearance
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
                appearance = AppearanceLink.Swap(appearance, value, (s, e) => ApplyAppearance());
                ApplyAppearance();
            }
        }

        /// <summary>
        /// Look of the selected tab; kept as set.
        /// </summary>
        public Appearance SelectedTabAppearance
        {
            get { return selectedTabAppearance ?? (selectedTabAppearance = new Appearance()); }
            set { selectedTabAppearance = value; }
        }

        /// <summary>
        /// Look of the page area; kept as set.
        /// </summary>
        public Appearance ClientAreaAppearance
        {
            get { return clientAreaAppearance ?? (clientAreaAppearance = new Appearance()); }
            set { clientAreaAppearance = value; }
        }

        /// <summary>
        /// The page for controls common to all tabs; kept, not shown.
        /// </summary>
        public UltraTabSharedControlsPage SharedControlsPage { get; set; }

        public bool AllowTabClosing { get; set; }

        public DefaultableInteger InterTabSpacing { get; set; }

        public DefaultableInteger SpaceBeforeTabs { get; set; }

        public DefaultableInteger SpaceAfterTabs { get; set; }

        public NavigationStyle NavigationStyle { get; set; }

        public UltraTabControlStyle Style { get; set; }

        public Infragistics.Win.UltraWinTabs.TabLayoutStyle TabLayoutStyle { get; set; }

        public bool UseAppStyling { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Pages reach the TabControl only through RebuildPages, whatever is added to Controls.
        /// </summary>
        protected override Control.ControlCollection CreateControlsInstance()
        {
            return new PageCollection(this);
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            UltraTab tab = TabOf(e.TabPage);
            if (!rebuilding && tab != null && !tab.Enabled)
            {
                e.Cancel = true;
            }
            base.OnSelecting(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!rebuilding)
            {
                RaiseIfSelectionChanged();
            }
        }

        /// <summary>
        /// Puts the pages of the visible tabs into the TabControl, in the tabs' order, keeping the
        /// selected tab when it is still shown.
        /// </summary>
        internal void RebuildPages()
        {
            var wanted = new List<TabPage>();
            foreach (UltraTab tab in tabs)
            {
                if (tab.Visible && tab.TabPage != null && !wanted.Contains(tab.TabPage))
                {
                    wanted.Add(tab.TabPage);
                }
            }
            bool same = wanted.Count == TabPages.Count;
            for (int i = 0; same && i < wanted.Count; i++)
            {
                same = TabPages[i] == wanted[i];
            }
            if (same)
            {
                return;
            }
            TabPage selected = base.SelectedTab;
            rebuilding = true;
            acceptPages = true;
            try
            {
                TabPages.Clear();
                foreach (TabPage page in wanted)
                {
                    TabPages.Add(page);
                }
                if (selected != null && wanted.Contains(selected))
                {
                    base.SelectedTab = selected;
                }
                else if (wanted.Count > 0)
                {
                    base.SelectedIndex = 0;
                }
            }
            finally
            {
                acceptPages = false;
                rebuilding = false;
            }
            RaiseIfSelectionChanged();
        }

        private void RaiseIfSelectionChanged()
        {
            UltraTab current = SelectedTab;
            if (current == lastSelected)
            {
                return;
            }
            UltraTab previous = lastSelected;
            lastSelected = current;
            SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(previous, current));
        }

        private UltraTab TabOf(TabPage page)
        {
            if (page == null)
            {
                return null;
            }
            foreach (UltraTab tab in tabs)
            {
                if (tab.TabPage == page)
                {
                    return tab;
                }
            }
            return null;
        }

        private void ApplyAppearance()
        {
            AppearanceLink.ApplyTo(this, appearance, false);
        }

        /// <summary>
        /// The TabControl's control collection, taking in pages only while RebuildPages runs.
        /// </summary>
        private sealed class PageCollection : TabControl.ControlCollection
        {
            private readonly UltraTabControl owner;

            public PageCollection(UltraTabControl owner) : base(owner)
            {
                this.owner = owner;
            }

            public override void Add(Control value)
            {
                if (owner.acceptPages)
                {
                    base.Add(value);
                }
            }
        }
    }
}
