using System;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The list mode the user switched a library view to.
    /// </summary>
    public class ViewModeEventArgs : EventArgs
    {
        public ViewModeEventArgs(ListViewMode newViewMode)
        {
            NewViewMode = newViewMode;
        }

        public ListViewMode NewViewMode { get; private set; }
    }
}
