using System;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// Raised when a search runs; IsNavigatingHistory tells a new search apart from a history step.
    /// </summary>
    public class SearchTextEventArgs : EventArgs  
    {
        /// <summary>
        /// Gets the search text as entered.
        /// </summary>
        public string SearchText
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets whether or not the search was activated via the back/forward toolbuttons.
        /// </summary>
        public bool IsNavigatingHistory
        {
            get;
            private set;
        }
        public SearchTextEventArgs(string searchText, bool isNavigatingHistory)
        {
            SearchText = searchText;
            IsNavigatingHistory = isNavigatingHistory;
        }
    }
}
