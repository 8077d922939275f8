/*
 * Keeps a device's adapter choice in two places, the desktop registry keyed by device guid and the
 * device itself, and keeps them in step. Reads prefer the copy on the device and, when one is
 * found, copy it into the registry. Writes go to the registry first, then to the device's default
 * location and, when a linked adapter has a folder, to that folder as well; Delete clears the same
 * device locations and then the registry entry.
 */
using System;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceUtilities;

namespace Solbenex.Components.DeviceAdapters {
    public static class AdapterPersistence
    {
        /// <summary>
        /// Any exception is swallowed, so a failure on the device can leave the registry updated
        /// while the device copy is missing or only partly written.
        /// </summary>
        public static void Save(AdapterBinding adapterBinding, LinkedAdapter linkedAdapter, IPortableDevice device, String deviceGuid)
        {
            // persist adapter selection in the device and in the desktop
            try
            {
                AdapterRegistry registry = AdapterRegistry.Instance;
                registry.SetBinding(deviceGuid, adapterBinding);
                AdapterId.Set(device, adapterBinding, null);
                if (linkedAdapter != null && !String.IsNullOrEmpty(linkedAdapter.FolderPath))
                {
                    AdapterId.Set(device, adapterBinding, linkedAdapter.FolderPath);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void Init(IPortableDevice device, String deviceGuid)
        {
            AdapterBinding deviceAdapterBinding = AdapterId.Get(device);
            if (deviceAdapterBinding != null)
            {
                AdapterRegistry.Instance.SetBinding(deviceGuid, deviceAdapterBinding);
            }
        }

        /// <summary>
        /// The device copy wins and refreshes the registry entry; only when the device has none, or
        /// is not mounted, is the registry consulted, and null comes back if it has no entry
        /// either.
        /// </summary>
        public static AdapterBinding Get(IPortableDevice device, String deviceGuid)
        {
            AdapterRegistry registry = AdapterRegistry.Instance;
            AdapterBinding adapterBinding = AdapterId.Get(device);
            if (adapterBinding != null)
            {
                registry.SetBinding(deviceGuid, adapterBinding);
            }
            else
            {
                adapterBinding = registry.HasBinding(deviceGuid) ? AdapterRegistry.Instance.GetBinding(deviceGuid) : null;
            }
            return adapterBinding;
        }

        public static bool HasAdapterBinding(IPortableDevice device, String deviceGuid)
        {
            bool hasBinding = AdapterId.Get(device) != null;
            if (!hasBinding)
            {
                hasBinding = AdapterRegistry.Instance.HasBinding(deviceGuid);
            }
            return hasBinding;
        }

        /// <summary>
        /// The registry entry is removed outside the try, so it is removed even when clearing the
        /// device throws; an exception from the registry itself still reaches the caller.
        /// </summary>
        public static void Delete(Adapter adapter, IPortableDevice device, String deviceGuid)
        {
            // clear adapter selection in the desktop and device
            try
            {
                AdapterId.Clear(device, null);
                if (adapter.LinkedAdapter != null && !String.IsNullOrEmpty(adapter.LinkedAdapter.FolderPath))
                {
                    AdapterId.Clear(device, adapter.LinkedAdapter.FolderPath);
                }
            }
            catch (Exception)
            {
            }

            // remove selection from desktop cache
            AdapterRegistry.Instance.RemoveBinding(deviceGuid);
        }
    }

}
