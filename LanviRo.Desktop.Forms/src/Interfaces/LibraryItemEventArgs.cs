using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// Carries the sidebar library node that was clicked.
    /// </summary>
    public class LibraryItemEventArgs : EventArgs
    {
        public LibraryItemEventArgs(ISidebarLibraryItem clickedItem)
        {
            ClickedItem = clickedItem;
        }

        public ISidebarLibraryItem ClickedItem { get; private set; }
    }
}
