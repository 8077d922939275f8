using System;
using System.Collections.Generic;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceAdapters {

    /// <summary>
    /// Assortment of functions pertaining to adapters.
    /// </summary>
    public static class AdapterUtilities {
        /// <summary>
        /// Returns a map of DeviceTypes to names of the DeviceType.
        /// </summary>
        public static IDictionary<DeviceType, String> DeviceTypeNames {
            get {
                return deviceTypeNames;
            }
        }

        /// <summary>
        /// Built once at type load; callers share this dictionary, so changes made through
        /// DeviceTypeNames are seen by everyone.
        /// </summary>
        private static readonly IDictionary<DeviceType, String> deviceTypeNames = CreateDeviceTypeDict();

        private static IDictionary<DeviceType, String> CreateDeviceTypeDict() {
            IDictionary<DeviceType, String> dict = new Dictionary<DeviceType, string>(5);
            dict.Add(DeviceType.Phone, "Phone");
            dict.Add(DeviceType.MediaPlayer, "Media Player");
            dict.Add(DeviceType.Camera, "Camera");
            dict.Add(DeviceType.Camcorder, "Camcorder");
            dict.Add(DeviceType.GameConsole, "Game Console");
            return dict;
        }

        /// <summary>
        /// Attempts to get a linked adapter to the specified adapter for the specified device
        /// </summary>
        /// <param name="adapter">Adapter whose linked adapter we want to get</param>
        /// <param name="device">Device to check against the linked adapter's identifiers</param>
        /// <returns>The linked adapter if one is set, is valid, and the identifiers match, otherwise null</returns>
        public static Adapter TryGetLinkedAdapter(Adapter adapter, IPortableDevice device) {

            //Test to see if there is a linked
            if (adapter.LinkedAdapter == null) {
                // No link means no linked adapter; this is a normal outcome and not an error.
                return null;
            }

            //Make sure there is a guid for the link
            if (String.IsNullOrEmpty(adapter.LinkedAdapter.Guid)) {
                return null;
            }

            //We have a guid, so get the linked adapter
            IAdapterSet adapterSet = LocalAdapterSet.Instance;

            //Ensure serial numbers are compatible
            if (!adapterSet.IsIdentifierCompatible(device, adapter.LinkedAdapter.Identifier)) {
                // The device has to match the link's own identifier, not the parent adapter's,
                // before the link is used.
                return null;
            }

            // Still null when the guid names an adapter that is not loaded in the local set.
            return adapterSet.Get(adapter.LinkedAdapter.Guid);
        }
    
    
    }
}
