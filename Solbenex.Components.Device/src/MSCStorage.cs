using System;
using System.Collections.Generic;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The one storage of a mass-storage device: its drive. The ID is the drive's root (e.g.
    /// "E:\"), so the ID followed by a path is a file name on the drive.
    /// </summary>
    internal class MSCStorage : IStorage
    {
        private readonly MSCDevice device;

        public MSCStorage(MSCDevice device)
        {
            this.device = device;
        }

        public string ID
        {
            get { return device.Drive; }
        }

        /// <summary>
        /// The volume label.
        /// </summary>
        public string Name
        {
            get
            {
                using (new ChangeErrorMode(ErrorModes.FailCriticalErrors))
                {
                    return new DriveInfo(device.Drive).VolumeLabel;
                }
            }
        }

        public IPortableDevice Device
        {
            get { return device; }
        }

        public ulong TotalCapacity
        {
            get
            {
                using (new ChangeErrorMode(ErrorModes.FailCriticalErrors))
                {
                    return (ulong)new DriveInfo(device.Drive).TotalSize;
                }
            }
        }

        public ulong FreeCapacity
        {
            get
            {
                using (new ChangeErrorMode(ErrorModes.FailCriticalErrors))
                {
                    return (ulong)new DriveInfo(device.Drive).AvailableFreeSpace;
                }
            }
        }

        /// <summary>
        /// The drive's root folder, made afresh on each read.
        /// </summary>
        public IFolder RootFolder
        {
            get { return new MSCFolder(device.Drive); }
        }
    }

    /// <summary>
    /// Yields the single storage of a mass-storage device.
    /// </summary>
    internal class MSCStorageEnumerator : IEnumerator<IStorage>
    {
        private readonly MSCDevice device;
        private MSCStorage current;
        private int index = -1;

        public MSCStorageEnumerator(MSCDevice device)
        {
            this.device = device;
        }

        public IStorage Current
        {
            get
            {
                if (index != 0)
                {
                    throw new InvalidOperationException();
                }
                return current;
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            if (index < 1)
            {
                ++index;
            }
            if (index == 0 && current == null)
            {
                current = new MSCStorage(device);
            }
            return index == 0;
        }

        public void Reset()
        {
            index = -1;
        }

        public void Dispose()
        {
        }
    }
}
