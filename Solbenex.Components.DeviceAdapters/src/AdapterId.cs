using System;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceUtilities;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceAdapters {
    /// <summary>
    /// Reads or writes an adapter identification record (a guid) for a device.
    /// </summary>
    /// <remarks>
    /// These records are written in two places:
    /// 1) At the device media root folder
    /// 2) Within a user-specified subfolder -- the LinkedAdapter.FolderPath value
    /// </remarks>
    public static class AdapterId {

        /// <summary>
        /// One lock shared by Get, Set and Clear, so reads and writes of the record on a device
        /// never overlap.
        /// </summary>
        private static readonly object lockObj = new Object();

        private const String AdapterGuidKey = "adapterguid";

        /// <summary>
        /// Gets an AdapterId record from a device.
        /// </summary>
        public static AdapterBinding Get(IPortableDevice device) {
            lock (lockObj) {
                AdapterBinding result = null;
                if (device.IsMounted) {
                    // A null folder path reads only the record at the media root, never the one in
                    // a linked folder.
                    DeviceRecordStorage storage = new DeviceRecordStorage(device, null);
                    RecordStorageSerializer serializer = new RecordStorageSerializer(storage);
                    // Result stays null when the device is not mounted, so callers cannot tell
                    // "unmounted" from "no record".
                    result = serializer.Get<AdapterBinding>(AdapterGuidKey);
                }
                return result;
            }
        }

        /// <summary>
        /// Writes an AdapterId record to a device.
        /// </summary>
        public static void Set(IPortableDevice device, AdapterBinding adapterBinding, String folderPath) {
            lock (lockObj) {
                if (device.IsMounted) {
                    // Null writes at the media root; a non-null path writes a second copy in that
                    // subfolder.
                    DeviceRecordStorage storage = new DeviceRecordStorage(device, folderPath);
                    RecordStorageSerializer serializer = new RecordStorageSerializer(storage);
                    serializer.Set(AdapterGuidKey, adapterBinding, RecordStorageSerializer.SerializeFormat.Xml, true);
                }
            }
        }

        /// <summary>
        /// Removes an AdapterId record from a device
        /// </summary>
        public static void Clear(IPortableDevice device, String folderPath) {
            lock (lockObj) {
                if (device.IsMounted) {
                    DeviceRecordStorage storage = new DeviceRecordStorage(device, folderPath);
                    // Deletes only the record in the given location; clearing both copies takes
                    // two calls.
                    storage.Delete(AdapterGuidKey);
                }
            }
        }
    }
}
