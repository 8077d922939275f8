/*
 * Supplies display labels for device types and resolves the adapter that an adapter links to, if
 * that link applies to a given device.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceAdapters {
    public static class AdapterUtilities
    {
        /// <summary>
        /// Returns the shared dictionary itself; it covers five device types, so its indexer throws
        /// for any other.
        /// </summary>
        public static IDictionary<DeviceType, String> DeviceTypeNames
        {
            get
            {
                return AdapterUtilities.deviceTypeNames;
            }
        }

        private static IDictionary<DeviceType, String> CreateDeviceTypeDict()
        {
            IDictionary<DeviceType, String> deviceTypeDict = new Dictionary<DeviceType, String>(5);

            deviceTypeDict.Add(DeviceType.Phone,       "Phone");
            deviceTypeDict.Add(DeviceType.MediaPlayer, "Media Player");
            deviceTypeDict.Add(DeviceType.Camera,      "Camera");
            deviceTypeDict.Add(DeviceType.Camcorder,   "Camcorder");
            deviceTypeDict.Add(DeviceType.GameConsole, "Game Console");
            
            return deviceTypeDict;
        }

        private static readonly IDictionary<DeviceType, String> deviceTypeNames = CreateDeviceTypeDict();

        /// <summary>
        /// Returns null when there is no link, the link's guid is empty, the link's identifier does
        /// not fit the device, or no adapter with that guid is loaded in the local set.
        /// </summary>
        public static Adapter TryGetLinkedAdapter(Adapter adapter, IPortableDevice device)
        {
            if (adapter.LinkedAdapter == null)
            {
                return null;
            }
            if (String.IsNullOrEmpty(adapter.LinkedAdapter.Guid))
            {
                return null;
            }

            IAdapterSet adapterSet = LocalAdapterSet.Instance;
            if (!adapterSet.IsIdentifierCompatible(device, adapter.LinkedAdapter.Identifier))
            {
                return null;
            }
            
            return adapterSet.Get(adapter.LinkedAdapter.Guid);
        }
    }
}
