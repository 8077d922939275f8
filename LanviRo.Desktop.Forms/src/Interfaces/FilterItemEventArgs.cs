using System;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The search filter chosen in the library view.
    /// </summary>
    public class FilterItemEventArgs : EventArgs
    {
        public FilterItemEventArgs(FilterItems filterItems)
        {
            FilterItems = filterItems;
        }

        public FilterItems FilterItems { get; private set; }
    }
}
