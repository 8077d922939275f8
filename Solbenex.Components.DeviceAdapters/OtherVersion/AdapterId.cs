/*
 * Reads, writes and deletes an adapter binding stored on a portable device under one fixed record
 * key, using the device's record storage and a serializer built over it. Every operation runs
 * under one shared lock and does nothing when the device is not mounted, so Get then returns null.
 */
using System;
using System.Xml.Serialization;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceUtilities;

namespace Solbenex.Components.DeviceAdapters {
    public static class AdapterId
    {
        private const string AdapterGuidKey = "adapterguid";
        private static object lockObj = new object();

        /// <summary>
        /// Always reads through storage built with a null folder path, the same location Set and
        /// Clear use when they are passed null.
        /// </summary>
        public static AdapterBinding Get(IPortableDevice device)
        {
            lock (AdapterId.lockObj)
            {
                AdapterBinding b = null;
                if (device.IsMounted)
                {
                    DeviceRecordStorage drs = new DeviceRecordStorage(device, null);
                    RecordStorageSerializer rss = new RecordStorageSerializer(drs);
                    b = rss.Get<AdapterBinding>(AdapterGuidKey);
                }
                return b;
            }
        }

        /// <summary>
        /// A null folderPath writes to the location Get reads from; the binding is stored in binary
        /// form.
        /// </summary>
        public static void Set(IPortableDevice device, AdapterBinding adapterBinding, String folderPath)
        {
            lock (AdapterId.lockObj)
            {
                if (device.IsMounted)
                {
                    DeviceRecordStorage drs = new DeviceRecordStorage(device, folderPath);
                    RecordStorageSerializer rss = new RecordStorageSerializer(drs);
                    rss.Set(AdapterGuidKey, adapterBinding, RecordStorageSerializer.SerializeFormat.Binary, true);  // persist adapter guid
                }
            }
        }

        public static void Clear(IPortableDevice device, String folderPath)
        {
            lock (AdapterId.lockObj)
            {
                if (device.IsMounted)
                {
                    DeviceRecordStorage drs = new DeviceRecordStorage(device, folderPath);
                    drs.Delete(AdapterGuidKey);  // clear persisted adapter guid
                }
            }
        }
    }
}
