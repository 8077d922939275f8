using System;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A device that takes part in a sync: it is told when a sync starts and stops, and tells
    /// when its name, media or sign-in changed or when it cancelled a sync.
    /// </summary>
    public interface IDeviceController
    {
        event EventHandler NameChanged;
        event EventHandler SyncCanceled;
        event EventHandler MediaChanged;
        event EventHandler AuthenticationChanged;

        bool CanAutoSync();
        bool SyncLockIsRequiredToReadDatabaseFile();
        void StartSync();
        void StopSync();
        /// <summary>
        /// Reads the device's file system again.
        /// </summary>
        void Remount();
    }
}
