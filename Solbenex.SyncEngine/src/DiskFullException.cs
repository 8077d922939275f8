using System;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// Raised when a media item and the space kept free on the device do not fit in the device's
    /// free capacity.
    /// </summary>
    public class DiskFullException : Exception
    {
        public DiskFullException() : base("The device does not have enough free space.")
        {
        }
    }
}
