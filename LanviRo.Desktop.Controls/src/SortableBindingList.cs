using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Binding list that a DataGridView can sort by clicking a column header: items are ordered by
    /// the column's property, values compared as IComparable where they are, otherwise by their
    /// text.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool isSorted;
        private ListSortDirection sortDirection;
        private PropertyDescriptor sortProperty;

        public SortableBindingList()
        {
        }

        public SortableBindingList(IList<T> list)
            : base(list)
        {
        }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            get { return isSorted; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return sortDirection; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return sortProperty; }
        }

        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            // OrderBy is a stable sort, so items with equal values keep their order.
            var comparer = Comparer<object>.Create(Compare);
            List<T> items = direction == ListSortDirection.Ascending
                ? Items.OrderBy(item => property.GetValue(item), comparer).ToList()
                : Items.OrderByDescending(item => property.GetValue(item), comparer).ToList();

            bool raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            try
            {
                Items.Clear();
                foreach (T item in items)
                    Items.Add(item);
            }
            finally
            {
                RaiseListChangedEvents = raise;
            }

            sortProperty = property;
            sortDirection = direction;
            isSorted = true;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            isSorted = false;
            sortProperty = null;
        }

        private static int Compare(object x, object y)
        {
            if (x == null)
                return y == null ? 0 : -1;
            if (y == null)
                return 1;
            var comparable = x as IComparable;
            if (comparable != null && x.GetType() == y.GetType())
                return comparable.CompareTo(y);
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
        }
    }
}
