/*
 * Represents a removable USB mass-storage drive as an IPortableDevice and finds such drives among
 * the system's drives. The static finders list the drives, filter them with IsPortable and a
 * readiness check, and build each device from its DeviceInfo through GetDevice. Drive queries run
 * inside ChangeErrorMode scopes set to FailCriticalErrors. The constructor sets every identity
 * field once: it chooses the instance ID, strips the vendor from the product, may override the
 * vendor data after probing the storages, and appends a volume ID hash to the serial number.
 * MSCDeviceEnumerator takes a snapshot of the ready devices when it is created and walks it by
 * index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.ServiceProcess;
using System.Collections.Specialized;
using System.Threading;
using System.Security.Cryptography;
using System.Management;
using Solbenex.Components;
using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Components.Device
{
    public class MSCDevice : IPortableDevice
    {
        /// <summary>
        /// Backing delegate for MountEvent, updated with compare-and-swap loops rather than a lock.
        /// </summary>
        private MountDelegate mDelegate;

        private readonly string mName;
        private readonly string mDrive;
        private readonly string mVendor;
        private readonly string mProduct;
        private readonly string mSerialNumber;
        private readonly string mVID;
        private readonly string mPID;
        /// <summary>
        /// Holds either the drive root or DeviceInfo.ID, depending on UseDriveLetterAsId, and is
        /// returned by ID.
        /// </summary>
        private readonly string mInstanceID;

        public MSCDevice(string drive, DeviceInfo devInfo)
        {
            mDrive = drive;
            mVendor = devInfo.Vendor;
            mProduct = devInfo.Product;
            mSerialNumber = devInfo.SerialNumber;
            mVID = devInfo.VID;
            mPID = devInfo.PID;
            // The ID is chosen from the original VID and PID, before the override below can change
            // mVID.
            if (UseDriveLetterAsId(devInfo))
            {
                mInstanceID = drive;
            }
            else
            {
                mInstanceID = devInfo.ID;
            }

            // Remove leading vendor name from product.
            if (String.IsNullOrEmpty(mVendor) == false && String.IsNullOrEmpty(mProduct) == false &&
                mProduct.StartsWith(mVendor))
            {
                // For example, vendor "Abc" and product "Abc Mini" give product "Mini".
                mProduct = mProduct.Substring(mVendor.Length).Trim();
            }

            // Hack for some devices that report the wrong vendor id.
            if (mVID != null && mVID.ToLower().Equals(@"05ac"))
            {
                foreach (IStorage storage in GetStorages())
                {
                    IFolder rootFolder = storage.RootFolder;
                    if (rootFolder != null && rootFolder.GetFolder(".sysservice") != null)
                    {
                        mVID = "0830";
                        mVendor = "Palm";
                        mProduct = "Pre";
                        break;
                    }
                }
            }

            // Trim drops the joining space when the vendor or product is empty, so an empty vendor
            // yields just the product.
            mName = String.Format("{0} {1}", mVendor, mProduct).Trim();

            // Only the first character of the drive, such as "E" from "E:\", is passed to the hash
            // lookup.
            string volumeIDHash = Solbenex.Components.Common.Hardware.GetVolumeIDHash(mDrive.Substring(0, 1));
            if (volumeIDHash != null)
            {
                // With no reported serial the hash alone becomes the serial. Otherwise it becomes
                // serial, separator, hash. A null hash leaves the serial unchanged.
                if (String.IsNullOrEmpty(mSerialNumber))
                {
                    mSerialNumber = volumeIDHash;
                }
                else
                {
                    mSerialNumber = mSerialNumber + Solbenex.Components.Common.Hardware.VolumeIDSeparator + volumeIDHash;
                }
            }

        }

        /// <summary>
        /// On some media players, the volume letter is more consistent
        /// than the device id so we want to use it instead.
        /// </summary>
        private static bool UseDriveLetterAsId(DeviceInfo deviceInfo)
        {
            // Both IDs are upper-cased, so the twelve VID/PID pairs below match regardless of the
            // case DeviceInfo reports.
            string vid = deviceInfo.VID.ToUpper();
            string pid = deviceInfo.PID.ToUpper();

            if (vid == "1004" && pid == "61C6") return true;

            if (vid == "22B8" && pid == "7086") return true;

            if (vid == "04E8" && pid == "681C") return true;

            if (vid == "04E8" && pid == "681D") return true;

            if (vid == "04E8" && pid == "685E") return true;

            if (vid == "04E8" && pid == "685B") return true;

            if (vid == "0BB4" && pid == "0E73") return true;

            if (vid == "22B8" && pid == "4316") return true;

            if (vid == "22B8" && pid == "42F7") return true;

            if (vid == "12D1" && pid == "1037") return true;

            if (vid == "22B8" && pid == "70C6") return true;

            if (vid == "22B8" && pid == "70C7") return true;

            return false;
        }

        public static MSCDevice GetDevice(string drive)
        {
            DeviceInfo devInfo;
            // The error-mode scope covers only the DeviceInfo lookup; the constructor's own
            // storage and hash queries run outside it.
            using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {
                devInfo = DeviceInfo.TryGetDeviceInfo(drive);
            }
            // Drives with no DeviceInfo give null instead of a device.
            if (devInfo == null) return null;

            return new MSCDevice(drive, devInfo);
        }

        public static MSCDevice GetDeviceByInstanceId(string instanceId)
        {
            MSCDevice device = null;

            // Each call re-enumerates the drives and builds fresh devices, then returns the first
            // whose ID matches exactly, using an ordinal, case-sensitive comparison. It returns
            // null when none matches.
            foreach (MSCDevice deviceFind in GetReadyDevices())
            {
                if (deviceFind.ID.Equals(instanceId))
                {
                    device = deviceFind;
                    break;
                }
            }

            return device;
        }

        public static List<MSCDevice> GetReadyDevices()
        {
            List<MSCDevice> devList = new List<MSCDevice>();
            DriveInfo[] availableDrives;
            using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {
                availableDrives = DriveInfo.GetDrives();
            }

            foreach (DriveInfo driveEntry in availableDrives)
            {
                // IsPortable is evaluated before readiness, and only drives that are both portable
                // and ready go on to GetDevice.
                bool isPortableDevice = IsPortable(driveEntry);
                bool isDriveReady;
                using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {
                    isDriveReady = driveEntry.IsReady;
                }
                if (isDriveReady)
                {
                    if (isPortableDevice)
                    {
                        string drive;
                        using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {
                            drive = driveEntry.Name;
                        }
                        var device = GetDevice(drive);
                        // Drives whose DeviceInfo lookup fails are skipped, so the list holds only
                        // built devices.
                        if (device != null) {
                            devList.Add(device);
                        }
                    }
                }
            }

            return devList;
        }

        public static List<MSCDevice> GetPortableDevices()
        {
            List<MSCDevice> devList = new List<MSCDevice>();
            DriveInfo[] availableDrives;
            using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {
                availableDrives = DriveInfo.GetDrives();
            }
            foreach (DriveInfo driveEntry in availableDrives)
            {
                // Unlike GetReadyDevices, this skips the readiness check and adds GetDevice's
                // result as returned.
                if (IsPortable(driveEntry))
                {
                    string drive;
                    using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {
                        drive = driveEntry.Name;
                    }
                    devList.Add(GetDevice(drive));
                }
            }

            return devList;
        }

        public static bool IsPortable(DriveInfo drive)
        {
            using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {
                // A:\ was always removable on legacy computers.
                if (drive.Name.ToLower().Equals(@"a:\")) {
                    return false;
                }
                // Every other drive counts only when its type is Removable; fixed, network and
                // optical drives return false.
                return drive.DriveType == DriveType.Removable;
            }
        }

        #region IPortableDevice Members

        public string Vendor
        {
            get { return mVendor; }
        }

        public string Product
        {
            get { return mProduct; }
        }

        public string ID
        {
            get { return mInstanceID; }
        }

        public string SerialNumber
        {
            get { return mSerialNumber; }
        }

        /// <summary>
        /// Neither OS name nor version is known for a plain mass-storage drive, so both return
        /// empty strings.
        /// </summary>
        public string OperatingSystemName
        {
            get { return ""; }
        }

        public string OperatingSystemVersion
        {
            get { return ""; }
        }

        public NameValueCollection Properties
        {
            get
            {
                return null;
            }
        }

        public string Name 
        {
            get { return mName; }
        }

        public System.Drawing.Image Icon 
        {
            get { return null; }
        }

        public PhysicalProtocol PhysicalProtocol
        {
            get { return PhysicalProtocol.Usb; }
        }

        public ApplicationProtocol ApplicationProtocol
        {
            get { return ApplicationProtocol.Msc; }
        }

        public UsbInfo UsbInfo
        {
            // Builds a new UsbInfo on each read from the possibly overridden VID and the PID.
            get { return new UsbInfo(mVID, mPID); }
        }        
             
        public IEnumerable<IStorage> GetStorages()
        {
            // Each call returns a new enumerable over MSCStorageEnumerator bound to this device.
            return new Solbenex.Components.Common.Enumerable<IStorage>(new MSCStorageEnumerator(this));
        }

        public IEnumerable<DecoderCapabilites> GetDecoderCapabilities()
        {
            return new List<DecoderCapabilites>();
        }

        public bool SupportsPlaylists
        {
            get { return false; }
        }

        public bool SupportsM3UPlaylist
        {
            get { return false; }
        }

        public bool IsMounted
        {
            get { return true; }
        }

        public bool SupportsFullPaths
        {
            get { return true; }
        }

        public IFile GetFile(string fullPath)
        {
            // Resolves the path through MSCFolder's static lookup, so the result does not depend
            // on this device's drive.
            return MSCFolder.GetFileByFullPath(fullPath);
        }

        public IFolder GetFolder(string fullPath)
        {
            return MSCFolder.GetFolderByFullPath(fullPath);
        }

        public event MountDelegate MountEvent
        {
            add
            {
                MountDelegate original;
                MountDelegate combination;
                // Retries until no other thread has replaced mDelegate between the read and the
                // swap; CompareExchange returns the value it found, and a mismatch means the
                // combination was built from a stale list.
                do
                {
                    original = mDelegate;
                    combination = (MountDelegate)System.Delegate.Combine(original, value);
                } while (original != System.Threading.Interlocked.CompareExchange(ref mDelegate, combination, original));
            }
            remove
            {
                MountDelegate original;
                MountDelegate combination;
                // Same retry scheme as add, using Delegate.Remove instead of Combine.
                do
                {
                    original = mDelegate;
                    combination = (MountDelegate)System.Delegate.Remove(original, value);
                } while (original != System.Threading.Interlocked.CompareExchange(ref mDelegate, combination, original));
            }
        }

        #endregion

        public string Drive  
        {
            get {return mDrive;} 
        }

        public IDisposable BeginOperation()
        {
            // Returns null, so callers get no operation scope; a using statement over null is
            // allowed in C#.
            return null;
        }
        
        public void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation)
        {
        }
    }

    class MSCDeviceEnumerator : IEnumerator<IPortableDevice>
    {
        private List<MSCDevice> mDevices;
        /// <summary>
        /// Starts before the first element, as IEnumerator requires, so Current throws until
        /// MoveNext is called.
        /// </summary>
        private int mIndex = -1;

        public MSCDeviceEnumerator()
        {
            // The list is fixed here, so devices that are plugged in or removed later are not seen
            // until a new enumerator is made.
            mDevices = MSCDevice.GetReadyDevices();
        }

        #region IEnumerator<IPortableDevice> Members

        public IPortableDevice Current
        {
            get
            {
                // Throws both before the first MoveNext and after the end has been passed.
                if (mIndex < 0 || mIndex >= mDevices.Count)
                    throw new InvalidOperationException();
                return mDevices[mIndex];
            }
        }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            // The index stops at Count, so repeated calls past the end keep returning false. With
            // two devices, the calls return true, true, false, false.
            if (mIndex < mDevices.Count)
                ++mIndex;
            return mIndex < mDevices.Count;
        }

        public void Reset()
        {
            mIndex = -1;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Clearing the list means any later MoveNext or Current call on a disposed enumerator
            // fails on the null list.
            mIndex = -1;
            mDevices = null;
        }

        #endregion
    }
}
