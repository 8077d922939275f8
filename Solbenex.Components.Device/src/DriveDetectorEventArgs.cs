/*
 * Carries a drive string and two flags, Cancel and HookQueryRemove, which start out empty and
 * false for event handlers.
 */
namespace Solbenex.Components.Device
{
    using System;

    public class DriveDetectorEventArgs : EventArgs
    {
        public bool Cancel;
        public string Drive;
        public bool HookQueryRemove;

        public DriveDetectorEventArgs()
        {
            this.Cancel = false;
            this.Drive = "";
            this.HookQueryRemove = false;
        }
    }
}
