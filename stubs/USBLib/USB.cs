// Stand-in for USBLib: finds the USB device behind a drive letter or a device instance id. There
// is no USB bus to walk here. The one USB device it knows is the mass-storage device that a folder
// stands for: the folder named by the environment variable LANVIRO_MSC_FOLDER, which the device
// layer lists as a removable drive named by the folder's path. Its manufacturer and product are
// those named by LANVIRO_MSC_VENDOR and LANVIRO_MSC_PRODUCT ("Generic" and "USB Drive" when not
// set); its serial number is made from the folder's path. Every other lookup finds nothing and
// returns null; DeviceInfo then falls back on the registry and on its defaults.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace USBLib
{
    public static class USB
    {
        private const string FolderVariable = "LANVIRO_MSC_FOLDER";
        private const string VendorVariable = "LANVIRO_MSC_VENDOR";
        private const string ProductVariable = "LANVIRO_MSC_PRODUCT";
        private const string InstanceIdPrefix = @"USB\VID_0000&PID_0000\";

        /// <summary>A USB device as the lookups report it.</summary>
        public class USBDevice
        {
            public string Manufacturer { get; set; }
            public string Product { get; set; }
            public string SerialNumber { get; set; }
            public string DriverKey { get; set; }
            /// <summary>Device instance id, e.g. USB\VID_0930&amp;PID_135E\00146384F1D0A021.</summary>
            public string InstanceID { get; set; }
        }

        /// <summary>
        /// Returns the USB device that holds the volume mounted at <paramref name="driveLetter"/>
        /// (e.g. "h:", the first two characters of the drive's name), or null. The folder's drive
        /// is found by the first two characters of the folder's path. When no device is found,
        /// <paramref name="instanceID"/> and <paramref name="additionalInfo"/> may carry the ids
        /// seen on the way; none are seen here, so both are left as passed in.
        /// </summary>
        public static USBDevice FindDriveLetter(string driveLetter, ref string instanceID, ref string additionalInfo)
        {
            USBDevice device = FolderDevice();
            if (device != null && driveLetter != null && driveLetter.Length >= 2 &&
                FolderPath().StartsWith(driveLetter, StringComparison.OrdinalIgnoreCase))
            {
                return device;
            }
            return null;
        }

        /// <summary>Returns the USB device with the given instance id, or null.</summary>
        public static USBDevice FindDeviceByInstanceID(string instanceID)
        {
            USBDevice device = FolderDevice();
            if (device != null && string.Equals(device.InstanceID, instanceID, StringComparison.OrdinalIgnoreCase))
            {
                return device;
            }
            return null;
        }

        private static string FolderPath()
        {
            string folder = Environment.GetEnvironmentVariable(FolderVariable);
            return string.IsNullOrEmpty(folder) ? null : Path.GetFullPath(folder);
        }

        /// <summary>The folder's device while the folder exists, else null.</summary>
        private static USBDevice FolderDevice()
        {
            string folder = FolderPath();
            if (folder == null || !Directory.Exists(folder))
            {
                return null;
            }
            string serial = SerialFromPath(folder);
            USBDevice device = new USBDevice();
            device.Manufacturer = Environment.GetEnvironmentVariable(VendorVariable) ?? "Generic";
            device.Product = Environment.GetEnvironmentVariable(ProductVariable) ?? "USB Drive";
            device.SerialNumber = serial;
            device.DriverKey = "";
            device.InstanceID = InstanceIdPrefix + serial;
            return device;
        }

        /// <summary>16 hex digits of the MD5 hash of the folder's path, without trailing separators.</summary>
        private static string SerialFromPath(string folder)
        {
            string path = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(path));
                StringBuilder serial = new StringBuilder();
                for (int i = 0; i < 8; i++)
                {
                    serial.Append(hash[i].ToString("X2"));
                }
                return serial.ToString();
            }
        }
    }
}
