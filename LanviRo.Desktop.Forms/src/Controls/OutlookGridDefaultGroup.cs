using System;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// A group heading of a grid that groups its rows by a column's value: it shows the value and
    /// the number of rows, and can be collapsed. Subclasses change the heading text and the order
    /// of the groups.
    /// </summary>
    public class OutlookGridDefaultGroup : IOutlookGridGroup
    {
        protected DataGridViewColumn column;
        protected object val;
        protected bool collapsed;
        protected string text;
        protected int height;
        protected int itemCount;

        public OutlookGridDefaultGroup()
        {
            height = 34;
        }

        /// <summary>
        /// The set text, or else the column's header, the value and the number of items.
        /// </summary>
        public virtual string Text
        {
            get
            {
                if (text != null)
                    return text;
                string header = column != null ? column.HeaderText + ": " : string.Empty;
                return string.Format("{0}{1} ({2})", header, val, itemCount == 1 ? "1 item" : itemCount + " items");
            }
            set { text = value; }
        }

        public virtual object Value
        {
            get { return val; }
            set { val = value; }
        }

        public virtual bool Collapsed
        {
            get { return collapsed; }
            set { collapsed = value; }
        }

        public virtual DataGridViewColumn Column
        {
            get { return column; }
            set { column = value; }
        }

        public virtual int ItemCount
        {
            get { return itemCount; }
            set { itemCount = value; }
        }

        public virtual int Height
        {
            get { return height; }
            set { height = value; }
        }

        public virtual object Clone()
        {
            return new OutlookGridDefaultGroup {column = column, val = val, collapsed = collapsed, text = text, height = height};
        }

        /// <summary>
        /// Compares this group's value with the value passed in, as text.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            return string.Compare(Convert.ToString(val), Convert.ToString(obj), StringComparison.CurrentCulture);
        }
    }
}
