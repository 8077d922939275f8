/*
 * Picks one storage of a mounted device by total capacity. Both methods return null when the
 * device is unmounted or has no storages.
 */
using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceUtilities
{
    public static class StorageUtility
    {
        public static IStorage FindLargestStorage(IPortableDevice device)
        {
            ulong capacity = 0;
            IStorage storage = null;
            if (device.IsMounted)
            {
                foreach (IStorage aStorage in device.GetStorages())
                {
                    // The null test makes the first storage win even when its capacity is zero,
                    // and ties keep the earlier storage: capacities 0, 8, 8 pick the second.
                    if ((aStorage.TotalCapacity > capacity) || storage == null)
                    {
                        capacity = aStorage.TotalCapacity;
                        storage = aStorage;
                    }
                }
            }
            return storage;
        }

        public static IStorage FindSmallestStorage(IPortableDevice device)
        {
            ulong capacity = ulong.MaxValue;
            IStorage storage = null;
            if (device.IsMounted)
            {
                foreach (IStorage aStorage in device.GetStorages())
                {
                    ulong c = aStorage.TotalCapacity;
                    // Starting at ulong.MaxValue together with the null test still picks the first
                    // storage if it reports that maximum.
                    if (c < capacity || storage == null)
                    {
                        capacity = c;
                        storage = aStorage;
                    }
                }
            }
            return storage;
        }
    }
}
