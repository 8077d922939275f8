using System;
using System.Collections.Generic;
using System.Threading;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    public class DeviceWatcherEventArgs : EventArgs
    {
        /// <summary>
        /// The watched drive letter, e.g. "E:".
        /// </summary>
        public string DriveLetter;
        /// <summary>
        /// True when listeners should hear of the change; false when the drive was never
        /// announced as a device.
        /// </summary>
        public bool Propagate;
        /// <summary>
        /// True when the drive is gone and needs no more watching.
        /// </summary>
        public bool StopWatching;

        public DeviceWatcherEventArgs(string driveLetter, bool propagate, bool stopWatching)
        {
            DriveLetter = driveLetter;
            Propagate = propagate;
            StopWatching = stopWatching;
        }
    }

    public delegate void DeviceWatcherEventHandler(DeviceWatcherEventArgs e);

    /// <summary>
    /// Watches drives, by drive letter, for their media coming and going while the drive letter
    /// stays (a card reader, a phone that lends its storage to the computer or takes it back). A
    /// drive that becomes ready raises DeviceAdded; one that stops being ready raises DeviceRemoved
    /// to be propagated. A drive that goes away altogether raises DeviceRemoved with StopWatching
    /// and without Propagate, since DriveDetector reports that removal. The drives are looked at
    /// every PollInterval milliseconds; events are raised on a worker thread.
    /// </summary>
    public static class DeviceWatcher
    {
        private const int PollInterval = 2000;

        private static readonly object watchLock = new object();
        private static readonly Dictionary<string, bool> watched = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private static Timer timer;

        public static event DeviceWatcherEventHandler DeviceAdded;
        public static event DeviceWatcherEventHandler DeviceRemoved;

        /// <summary>
        /// Starts watching a drive; ready tells whether it has been announced as a ready device.
        /// Adding a drive already watched replaces its state.
        /// </summary>
        public static void Add(string driveLetter, bool ready)
        {
            lock (watchLock)
            {
                watched[driveLetter] = ready;
                if (timer == null)
                {
                    timer = new Timer(Poll, null, PollInterval, PollInterval);
                }
            }
        }

        public static void Remove(string driveLetter)
        {
            lock (watchLock)
            {
                watched.Remove(driveLetter);
            }
        }

        private static void Poll(object state)
        {
            // Each change with whether the drive became ready (true) or went (false).
            List<KeyValuePair<DeviceWatcherEventArgs, bool>> changes = new List<KeyValuePair<DeviceWatcherEventArgs, bool>>();
            lock (watchLock)
            {
                if (watched.Count == 0)
                {
                    return;
                }
                try
                {
                    DriveInfo[] drives = DriveInfo.GetDrives();
                    foreach (string driveLetter in new List<string>(watched.Keys))
                    {
                        bool wasReady = watched[driveLetter];
                        DriveInfo drive = FindDrive(drives, driveLetter);
                        if (drive == null)
                        {
                            watched.Remove(driveLetter);
                            changes.Add(new KeyValuePair<DeviceWatcherEventArgs, bool>(new DeviceWatcherEventArgs(driveLetter, false, true), false));
                        }
                        else
                        {
                            bool isReady;
                            using (new ChangeErrorMode(ErrorModes.FailCriticalErrors))
                            {
                                isReady = drive.IsReady;
                            }
                            if (isReady != wasReady)
                            {
                                watched[driveLetter] = isReady;
                                changes.Add(new KeyValuePair<DeviceWatcherEventArgs, bool>(new DeviceWatcherEventArgs(driveLetter, true, false), isReady));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ErrorLog.Default.WriteError(e, "DeviceWatcher.Poll");
                }
            }

            // Raised outside the lock, since the handlers call Add and Remove.
            foreach (KeyValuePair<DeviceWatcherEventArgs, bool> change in changes)
            {
                DeviceWatcherEventHandler handler = change.Value ? DeviceAdded : DeviceRemoved;
                if (handler != null)
                {
                    try
                    {
                        handler(change.Key);
                    }
                    catch (Exception e)
                    {
                        ErrorLog.Default.WriteError(e, "DeviceWatcher: handler for " + change.Key.DriveLetter + " failed");
                    }
                }
            }
        }

        /// <summary>
        /// The drive whose name starts with the letter ("E:" finds "E:\").
        /// </summary>
        private static DriveInfo FindDrive(DriveInfo[] drives, string driveLetter)
        {
            foreach (DriveInfo drive in drives)
            {
                if (drive.Name.StartsWith(driveLetter, StringComparison.OrdinalIgnoreCase))
                {
                    return drive;
                }
            }
            return null;
        }
    }
}
