using System;
using System.Collections.Generic;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The manager of the WIA (camera and scanner) devices, which WiaDevice refers back to. Windows
    /// Image Acquisition can't be had here (WIA and msclr are stand-ins), so no WIA device is ever
    /// found and none arrives or goes.
    /// </summary>
    class WiaDeviceManager : IDeviceManager, IDisposable
    {
        public string ID
        {
            get { return "WIA"; }
        }

        public IEnumerable<IPortableDevice> GetDevices()
        {
            return new List<IPortableDevice>();
        }

        public event DeviceArrivedDelegate DeviceArrived;

        public event DeviceRemovedDelegate DeviceRemoved;

        public void Dispose()
        {
        }
    }
}
