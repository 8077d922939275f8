using System;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceAdapters {
    /// <summary>
    /// Utility class for saving and retrieving adapter bindings
    /// </summary>
    public static class AdapterPersistence {

        /// <summary>
        /// Updates a device with an adapter binding so that the device will use the specified adapter.
        /// </summary>
        /// <param name="adapterBinding">Adapter binding that should be set on the device.</param>
        /// <param name="linkedAdapter">Linked adapter to set on the device for the music folder.</param>
        /// <param name="device">The device to clear the binding for.</param>
        /// <param name="deviceGuid">Guid value for the device.</param>        
        public static void Save(AdapterBinding adapterBinding, LinkedAdapter linkedAdapter, IPortableDevice device, String deviceGuid) {
            // Exceptions could be thrown writing to the device.
            // We have to ignore this, otherwise the program will crash.
            // The device may not automatically get the adapter, however.
            try {
                // The local registry is written first, so the binding is kept even if the device
                // write below throws.
                AdapterRegistry.Instance.SetBinding(deviceGuid, adapterBinding);
                AdapterId.Set(device, adapterBinding, null);

                if (linkedAdapter != null &&
                    !String.IsNullOrEmpty(linkedAdapter.FolderPath)) {
                    // A second copy goes into the linked folder, so it is found there as well as
                    // at the media root.
                    AdapterId.Set(device, adapterBinding, linkedAdapter.FolderPath);
                }
            } catch (Exception) {}            
        }
        
        /// <summary>
        /// Initialize the adapter registry with the binding from the device.
        /// </summary>
        /// <param name="device">Device from which to get the adapter binding.</param>
        /// <param name="deviceGuid">The guid that should be associated with the adapter binding.</param>
        public static void Init(IPortableDevice device, String deviceGuid) {
            // Unlike Save, this does not catch errors, so a device read failure reaches the
            // caller.
            AdapterBinding adapterBinding = AdapterId.Get(device);
            if (adapterBinding != null) {
                AdapterRegistry.Instance.SetBinding(deviceGuid, adapterBinding);
            }
        }

        /// <summary>
        /// Gets the adapter binding for a device, and updates the AdapterRegistry accordingly.
        /// </summary>
        /// <param name="device">Device whose adapter to get.</param>
        /// <param name="deviceGuid">Guid to be associated with the adapter binding.</param>
        public static AdapterBinding Get(IPortableDevice device, String deviceGuid) {
            AdapterRegistry registry = AdapterRegistry.Instance;		            
            
            AdapterBinding adapterBinding = AdapterId.Get(device);
            // The record on the device wins over the registry and overwrites it.
            if (adapterBinding != null) {
                registry.SetBinding(deviceGuid, adapterBinding);
            }
            else {
                // The registry is used only when the device has no record, for example when it is
                // not mounted.
                adapterBinding = registry.HasBinding(deviceGuid) ? AdapterRegistry.Instance.GetBinding(deviceGuid) : null;
            }
            return adapterBinding;                       
        }

        /// <summary>
        /// Checks [memory] or [memory and device] for an adapter binding
        /// </summary>
        /// <param name="device">Device to check</param>
        /// <param name="deviceGuid">Identifier of device in [memory]</param>
        /// <returns>True if there is an adapter binding, otherwise false.</returns>
        public static bool HasAdapterBinding(IPortableDevice device, String deviceGuid) {                     
            // The device is checked first, but only the registry is consulted when the device is
            // unmounted.
            if (AdapterId.Get(device) != null) {
                return true;
            }            
            return AdapterRegistry.Instance.HasBinding(deviceGuid);            
        }

		/// <summary>
		/// Deletes an adapter binding from a device and from memory.
		/// </summary>
		/// <param name="adapter">Adapter whose binding should be deleted.</param>
		/// <param name="device">Device containing binding that should be deleted.</param>
		/// <param name="deviceGuid">Guid to associated with the adapter binding.</param>
		public static void Delete(Adapter adapter, IPortableDevice device, String deviceGuid) {

            // Exceptions could be thrown writing to the device.
            // We have to ignore this, otherwise the program will crash.
            // The device may still put the old adapter on the player, though.
		    try {
                // Clears both the root copy and the linked-folder copy that Save may have written.
                AdapterId.Clear(device, null);

		        if (adapter.LinkedAdapter != null &&
                    !String.IsNullOrEmpty(adapter.LinkedAdapter.FolderPath)) {
		            AdapterId.Clear(device, adapter.LinkedAdapter.FolderPath);
		        }
		    } catch (Exception) {}

		    // Outside the try block, so the registry entry is removed even when device cleanup
		    // fails.
		    AdapterRegistry.Instance.RemoveBinding(deviceGuid);
		}        
    }
}
