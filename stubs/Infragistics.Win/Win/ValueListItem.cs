// Stand-in for Infragistics.Win.ValueListItem and its collection (NetAdvantage WinForms): an item of
// an option set, a data value with the text shown for it.
using System;
using System.Collections.Generic;
using Infragistics.Shared;

namespace Infragistics.Win
{
    public class ValueListItem : SubObjectBase
    {
        private string displayText;

        public object DataValue { get; set; }

        /// <summary>
        /// The text shown; when unset, the data value's text.
        /// </summary>
        public string DisplayText
        {
            get { return displayText ?? DataValue?.ToString(); }
            set
            {
                displayText = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The designer's note of which parts came from resources; kept as given.
        /// </summary>
        public string ForceApplyResources { get; set; }

        internal event EventHandler Changed;
    }

    public class ValueListItemsCollection
    {
        private readonly List<ValueListItem> items = new List<ValueListItem>();
        private readonly Action changed;

        internal ValueListItemsCollection(Action changed)
        {
            this.changed = changed;
        }

        internal int Count
        {
            get { return items.Count; }
        }

        public ValueListItem this[int index]
        {
            get { return items[index]; }
        }

        public void AddRange(ValueListItem[] newItems)
        {
            items.AddRange(newItems);
            changed();
        }
    }
}
