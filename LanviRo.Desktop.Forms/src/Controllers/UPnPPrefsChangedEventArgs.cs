/*
 * Event data carrying one flag, Restart, set once by the constructor.
 */
using System;

namespace LanviRo.Desktop.Controllers
{
    public class UPnPPrefsChangedEventArgs : EventArgs
    {
        public UPnPPrefsChangedEventArgs(bool restart)
        {
            this.Restart = restart;
        }
        public bool Restart { get; private set; }
    }
}
