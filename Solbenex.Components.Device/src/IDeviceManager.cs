using System.Collections.Generic;

namespace Solbenex.Components.Device
{
    public delegate void DeviceArrivedDelegate(IPortableDevice device);

    /// <summary>
    /// Takes the ID of the device that went away.
    /// </summary>
    public delegate void DeviceRemovedDelegate(string deviceID);

    /// <summary>
    /// Finds the portable devices of one kind and reports their arrival and removal.
    /// </summary>
    public interface IDeviceManager
    {
        IEnumerable<IPortableDevice> GetDevices();

        event DeviceArrivedDelegate DeviceArrived;

        event DeviceRemovedDelegate DeviceRemoved;
    }
}
