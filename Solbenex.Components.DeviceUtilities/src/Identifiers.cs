/*
 * Produces a stable identifier for a device: its serial number when it has one, otherwise a GUID
 * kept as a JSON record under "dtguid" in the device's record storage. The GUID is read back on
 * later calls, so the same device keeps the same id. An unmounted device gets a new random GUID on
 * every call, and nothing is stored.
 */
using System;

using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceUtilities
{
    public static class Identifiers
    {
        private const string GuidKey = "dtguid";

        public static string InstanceId(IPortableDevice device)
        {
            string id = device.SerialNumber;
            if (string.IsNullOrEmpty(id))
                id = Guid(device);
            return id;
        }

        public static string Guid(IPortableDevice device)
        {
            // if we are mounted check for an existing guid on the storage
            string guid = null;
            DeviceRecordStorage recordStorage = null;
            if (device.IsMounted)
            {
                recordStorage = new DeviceRecordStorage(device, null);
                guid = ReadInstanceID(recordStorage);
            }

            // no guid on device, generate one
            if (string.IsNullOrEmpty(guid))
            {
                guid = System.Guid.NewGuid().ToString();

                // if we are mounted set the guid on the storage
                if ((recordStorage != null) && (!recordStorage.IsReadOnly))
                    WriteInstanceID(recordStorage, guid);
            }

            return guid;
        }        

        private static string ReadInstanceID(IRecordStorage recordStorage)
        {
            RecordStorageSerializer serializer = new RecordStorageSerializer(recordStorage);
            return serializer.Get<string>(GuidKey);
        }

        private static void WriteInstanceID(IRecordStorage recordStorage, string id)
        {
            RecordStorageSerializer serializer = new RecordStorageSerializer(recordStorage);
            serializer.Set(GuidKey, id, RecordStorageSerializer.SerializeFormat.JSON, true);
        }
    }
}
