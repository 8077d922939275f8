using System;
using LanviRo.Desktop.Command.Interfaces;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// The menu item that was clicked and, for the Edit items, the command set on it (null for the
    /// others).
    /// </summary>
    public class TopMenuItemEventArgs : EventArgs
    {
        public TopMenuItemEventArgs(TopMenuItem topMenuItem, ITopMenuCommand topMenuCommand)
        {
            TopMenuItem = topMenuItem;
            TopMenuCommand = topMenuCommand;
        }

        public TopMenuItem TopMenuItem { get; private set; }

        public ITopMenuCommand TopMenuCommand { get; private set; }
    }
}
