using System;
using System.Windows.Forms;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// A key pressed while a sidebar library node was active.
    /// </summary>
    public class SidebarLibraryKeyEventArgs : EventArgs
    {
        public SidebarLibraryKeyEventArgs(ISidebarLibraryItem sidebarLibraryItem, KeyEventArgs keyEventArgs)
        {
            SidebarLibraryItem = sidebarLibraryItem;
            KeyEventArgs = keyEventArgs;
        }

        public ISidebarLibraryItem SidebarLibraryItem { get; private set; }

        public KeyEventArgs KeyEventArgs { get; private set; }
    }
}
