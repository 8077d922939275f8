/*
 * Event data pairing a sidebar playlist action with the library item it targets; the constructor
 * and both properties are internal, so only code in the same assembly can create it or read its
 * values.
 */
using System;
using System.Windows.Forms;

namespace LanviRo.Desktop.Views
{
    public class PlaylistItemContextEventArgs : EventArgs
    {
        #region ~ctor
        internal PlaylistItemContextEventArgs(SidebarPlayListItemAction sidebarPlayListItemAction, LanviRo.Desktop.Interfaces.ISidebarLibraryItem sidebarPlaylistItem)
        {
            SidebarPlayListItemAction = sidebarPlayListItemAction;
            SidebarPlaylistItem = sidebarPlaylistItem;
        }
        #endregion

        #region properties
        internal SidebarPlayListItemAction SidebarPlayListItemAction { get; private set; }

        internal LanviRo.Desktop.Interfaces.ISidebarLibraryItem SidebarPlaylistItem { get; private set; }
        #endregion
    }
}
