// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTab and its collection (NetAdvantage
// WinForms): a tab of an UltraTabControl, naming the page it shows. Its text is the WinForms tab
// page's text; a hidden tab's page is taken out of the TabControl.
using System;
using System.Collections;
using System.Collections.Generic;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTabControl
{
    public class UltraTab : SubObjectBase
    {
        private string text;
        private bool enabled = true;
        private bool visible = true;
        private UltraTabPageControl tabPage;

        public string Key { get; set; }

        /// <summary>
        /// The tab caption.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                if (tabPage != null)
                {
                    tabPage.Text = value;
                }
            }
        }

        /// <summary>
        /// The page shown when this tab is selected.
        /// </summary>
        public UltraTabPageControl TabPage
        {
            get { return tabPage; }
            set
            {
                tabPage = value;
                if (value != null)
                {
                    value.Text = text;
                    value.Enabled = enabled;
                }
                Owner?.RebuildPages();
            }
        }

        /// <summary>
        /// A disabled tab cannot be selected and its page's controls are disabled.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (tabPage != null)
                {
                    tabPage.Enabled = value;
                }
            }
        }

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
                Owner?.RebuildPages();
            }
        }

        /// <summary>
        /// Look of the tab; kept as set.
        /// </summary>
        public Appearance Appearance { get; set; }

        /// <summary>
        /// The designer's note of which parts came from resources; kept as given.
        /// </summary>
        public string ForceApplyResources { get; set; }

        internal UltraTabControl Owner { get; set; }
    }

    public class UltraTabsCollection : IEnumerable<UltraTab>
    {
        private readonly List<UltraTab> tabs = new List<UltraTab>();
        private readonly UltraTabControl owner;

        internal UltraTabsCollection(UltraTabControl owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return tabs.Count; }
        }

        public UltraTab this[int index]
        {
            get { return tabs[index]; }
        }

        public void AddRange(UltraTab[] newTabs)
        {
            foreach (UltraTab tab in newTabs)
            {
                tab.Owner = owner;
                tabs.Add(tab);
            }
            owner.RebuildPages();
        }

        public void RemoveAt(int index)
        {
            UltraTab tab = tabs[index];
            tabs.RemoveAt(index);
            tab.Owner = null;
            owner.RebuildPages();
        }

        internal int IndexOf(UltraTab tab)
        {
            return tabs.IndexOf(tab);
        }

        public IEnumerator<UltraTab> GetEnumerator()
        {
            return tabs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
