using System;
using System.Collections.Generic;
using System.Threading;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    /// <summary>
    /// Reports drives that appear (a stick is plugged in) and drives that go away. It looks at the
    /// drive list every PollInterval milliseconds and compares it with the list seen before, so
    /// drives present when it is made are not reported. Events are raised on a worker thread;
    /// DriveDetectorEventArgs.Drive is the drive's root, e.g. "E:\".
    /// </summary>
    public class DriveDetector
    {
        private const int PollInterval = 2000;

        private readonly object pollLock = new object();
        private readonly Timer timer;
        private HashSet<string> knownDrives;

        public event DriveDetectorEventHandler DeviceArrived;
        public event DriveDetectorEventHandler DeviceRemoved;

        private DriveDetector()
        {
            knownDrives = ReadDrives();
            timer = new Timer(Poll, null, PollInterval, PollInterval);
        }

        /// <summary>
        /// Makes a detector that starts watching at once.
        /// </summary>
        public static DriveDetector Create()
        {
            return new DriveDetector();
        }

        private static HashSet<string> ReadDrives()
        {
            HashSet<string> drives = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                drives.Add(drive.Name);
            }
            return drives;
        }

        private void Poll(object state)
        {
            // A poll that takes longer than the interval makes the next one skip its turn.
            if (!Monitor.TryEnter(pollLock))
            {
                return;
            }
            try
            {
                HashSet<string> drives = ReadDrives();
                foreach (string drive in knownDrives)
                {
                    if (!drives.Contains(drive))
                    {
                        Raise(DeviceRemoved, drive);
                    }
                }
                foreach (string drive in drives)
                {
                    if (!knownDrives.Contains(drive))
                    {
                        Raise(DeviceArrived, drive);
                    }
                }
                knownDrives = drives;
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "DriveDetector.Poll");
            }
            finally
            {
                Monitor.Exit(pollLock);
            }
        }

        private void Raise(DriveDetectorEventHandler handler, string drive)
        {
            if (handler != null)
            {
                DriveDetectorEventArgs e = new DriveDetectorEventArgs();
                e.Drive = drive;
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "DriveDetector: handler for " + drive + " failed");
                }
            }
        }
    }
}
