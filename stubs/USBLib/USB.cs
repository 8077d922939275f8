// Stand-in for USBLib: finds the USB device behind a drive letter or a device instance id. There
// is no USB bus to walk here, so both lookups find nothing and return null; DeviceInfo then falls
// back on the registry and on its defaults.
using System;

namespace USBLib
{
    public static class USB
    {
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
        /// (e.g. "h:"), or null. When no device is found, <paramref name="instanceID"/> and
        /// <paramref name="additionalInfo"/> may carry the ids seen on the way; none are seen here,
        /// so both are left as passed in.
        /// </summary>
        public static USBDevice FindDriveLetter(string driveLetter, ref string instanceID, ref string additionalInfo)
        {
            return null;
        }

        /// <summary>Returns the USB device with the given instance id, or null.</summary>
        public static USBDevice FindDeviceByInstanceID(string instanceID)
        {
            return null;
        }
    }
}
