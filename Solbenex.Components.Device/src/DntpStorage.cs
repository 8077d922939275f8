using System;
using System.Globalization;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The one storage of a DNTP device. Its folders and files are the device's file listing,
    /// kept in memory: DntpDevice fills DntpRootFolder from fs/list, and ClearCache drops it. The
    /// listing is read and changed under the device's file system lock.
    /// </summary>
    public class DntpStorage : IStorage
    {
        private readonly DntpDevice device;
        private readonly object fsLock;
        private DntpFolder rootFolder;
        private ulong totalCapacity;
        private ulong freeCapacity;

        public DntpStorage(DntpDevice device, object fsLock)
        {
            this.device = device;
            this.fsLock = fsLock;
            rootFolder = new DntpFolder(this, null, "");
        }

        public string ID
        {
            get { return "/"; }
        }

        public string Name
        {
            get { return device.Name; }
        }

        public IPortableDevice Device
        {
            get { return device; }
        }

        internal DntpDevice DntpDevice
        {
            get { return device; }
        }

        internal object FsLock
        {
            get { return fsLock; }
        }

        /// <summary>
        /// As read by the last RefreshCapacities.
        /// </summary>
        public ulong TotalCapacity
        {
            get { return totalCapacity; }
        }

        public ulong FreeCapacity
        {
            get { return freeCapacity; }
        }

        public IFolder RootFolder
        {
            get { return DntpRootFolder; }
        }

        public DntpFolder DntpRootFolder
        {
            get
            {
                lock (fsLock)
                {
                    return rootFolder;
                }
            }
        }

        /// <summary>
        /// Asks the device for the id of the volume it keeps its media on.
        /// </summary>
        public string GetVolumeId()
        {
            return device.SendWebRequest("device/getprop?name=VolumeId");
        }

        /// <summary>
        /// Asks the device for its storage size and free space, in bytes.
        /// </summary>
        public void RefreshCapacities()
        {
            ulong total = ulong.Parse(device.SendWebRequest("device/getprop?name=TotalCapacity").Trim(), CultureInfo.InvariantCulture);
            ulong free = ulong.Parse(device.SendWebRequest("device/getprop?name=FreeCapacity").Trim(), CultureInfo.InvariantCulture);
            lock (fsLock)
            {
                totalCapacity = total;
                freeCapacity = free;
            }
        }

        /// <summary>
        /// Forgets the file listing; the root folder is empty until the device is listed again.
        /// </summary>
        public void ClearCache()
        {
            lock (fsLock)
            {
                rootFolder = new DntpFolder(this, null, "");
            }
        }
    }
}
