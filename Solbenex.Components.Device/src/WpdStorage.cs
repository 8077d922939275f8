/*
 * Wraps one storage object on a Windows Portable Devices device, found by its object ID, and
 * exposes its name, capacities and root folder. The first read of any property-backed member asks
 * the device for the object's supported property keys, fetches their values and caches them. Later
 * reads use that cache, which is never refreshed, so free space and name reflect the first query.
 */
using System;
using System.Collections.Generic;

using Solbenex.Components.Common;

using PortableDeviceApiLib;

namespace Solbenex.Components.Device {
    public class WpdStorage : IStorage
    {
        private WpdPortableDevice device;
        private string objectId;
        private IPortableDeviceKeyCollection supportedPropertyKeys;
        private WpdValues supportedPropertyValues;
        private WpdFolder rootFolder;
        
        public WpdStorage (WpdPortableDevice device, string objectId)
        {
            this.device = device;
            this.objectId = objectId;
        }

        public string ID {
            get {
                return objectId;
            }
        }

        public string Name {
            get {
                // A storage without a name property yields an empty string rather than null.
                return SupportedPropertyValues.GetString (WpdTags.WPD_OBJECT_NAME, "");
            }
        }

        public IPortableDevice Device {
            get {
                return device;
            }
        }

        /// <summary>
        /// Both capacity readings fall back to 0 when the device doesn't report the value.
        /// </summary>
        public ulong TotalCapacity {
            get {
                return SupportedPropertyValues.GetULong (WpdTags.WPD_STORAGE_CAPACITY, 0);
            }
        }

        public ulong FreeCapacity {
            get {
                return SupportedPropertyValues.GetULong (WpdTags.WPD_STORAGE_FREE_SPACE_IN_BYTES, 0);
            }
        }

        public IFolder RootFolder {
            get {
                // Created on first access and reused. The root folder shares this storage's object
                // ID and receives the already cached property values.
                if (rootFolder == null) {
                    rootFolder = new WpdFolder (this, objectId, null, SupportedPropertyValues.ComValues);
                }
                return rootFolder;
            }
        }

        public WpdPortableDevice WpdDevice {
            get {
                return device;
            }
        }

        public IPortableDeviceContent WpdContent {
            get {
                return device.WpdContent;
            }
        }

        public IPortableDeviceProperties WpdProperties {
            get {
                return device.WpdProperties;
            }
        }

        private IEnumerable<String> ChildStorageObjectIds {
            get {
                // Each read creates a new enumerator over the children of this object instead of
                // caching the list.
                return new Enumerable<String> (new WpdObjectEnumerator (device.WpdContent, objectId));
            }
        }

        private WpdValues SupportedPropertyValues {
            get {
                if (supportedPropertyValues == null) {
                    // The key set must be fetched first, because GetValues requests exactly those
                    // keys.
                    device.WpdProperties.GetSupportedProperties (objectId, out supportedPropertyKeys);
                    IPortableDeviceValues comValues;
                    device.WpdProperties.GetValues (objectId, supportedPropertyKeys, out comValues);
                    supportedPropertyValues = new WpdValues (comValues);
                }
                return supportedPropertyValues;
            }
        }
    }
}
