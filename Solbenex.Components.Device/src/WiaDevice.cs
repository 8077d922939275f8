/*
 * Presents one WIA device through the IPortableDevice interface. The identity getters read the
 * device's WiaProperties on each call, by numeric property id, and fall back to an empty string
 * when a value cannot be read. Storages come from a WiaStorageEnumerator built over the device's
 * root item. Most other members give fixed answers, such as false, null, empty text or Unknown,
 * and the device reports itself as mounted.
 */
using System;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using msclr.com;
using WIA;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    class WiaDevice : IPortableDevice
    {
        /// <summary>
        /// Property ids passed to WiaProperties.Get by the identity getters below.
        /// </summary>
        private const uint WIA_DIP_DEV_ID = 2;
        private const uint WIA_DIP_VEND_DESC = 3;
        private const uint WIA_DIP_DEV_DESC = 4;
        private const uint WIA_DIP_DEV_NAME = 7;

        /// <summary>
        /// Keeps the three references as given, without checking them, and reads nothing yet.
        /// Property values are fetched later, each time a getter runs.
        /// </summary>
        public WiaDevice(WiaProperties deviceProperties, CComPtr<IWiaItem> wiaItemRoot, WiaDeviceManager deviceManager)
        {
			mDeviceProperties = deviceProperties;
			mWiaItemRoot = wiaItemRoot;
			mDeviceManager = deviceManager;
        }

        #region IPortableDevice Members

        public string ID
        {
            get 
            {
                // When the property read fails or yields null, Get returns the default, so ID is
                // "" rather than null.
                return mDeviceProperties.Get(WIA_DIP_DEV_ID, "");
            }
        }

        public string SerialNumber
        {
            get 
            {
                return string.Empty;
            }
        }

        public string OperatingSystemName
        {
            get 
            {
                return "";
            }
        }

        public string OperatingSystemVersion
        {
            get 
            {
                return "";
            }
        }

        public string Vendor
        {
            get 
            {
                return mDeviceProperties.Get(WIA_DIP_VEND_DESC, "");
            }
        }

        public string Product
        {
            get 
            {
                return mDeviceProperties.Get(WIA_DIP_DEV_DESC, "");
            }
        }

        /// <summary>
        /// Callers get null here, not an empty collection, and must check before use.
        /// </summary>
        public NameValueCollection Properties
        {
            get 
            {
                return null;
            }
        }

        public string Name
        {
            get 
            {
                return mDeviceProperties.Get(WIA_DIP_DEV_NAME, "");
            }
        }

        public Image Icon
        {
            get 
            {
                return null;
            }
        }

        public UsbInfo UsbInfo
        {
            get 
            {
                return null;
            }
        }

        public IEnumerable<IStorage> GetStorages()
        {
            // One enumerator is created per call, given both this device and the root item, and
            // the returned sequence wraps that instance.
            var enumerable = new Enumerable<IStorage>( new WiaStorageEnumerator( this, mWiaItemRoot ) );
			return enumerable;
        }

        public bool SupportsFullPaths
        {
            get 
            {
				return false;
            }
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so a foreach over the result needs a null
        /// check first.
        /// </summary>
        public IEnumerable<DecoderCapabilites> GetDecoderCapabilities()
        {
			return null;
        }

        public bool SupportsPlaylists
        {
            get 
            {
                return false;
            }
        }

        public bool SupportsM3UPlaylist
        {
            get 
            {
                return false;
            }
        }

        public PhysicalProtocol PhysicalProtocol
        {
            get 
            {
                return PhysicalProtocol.Unknown;
            }
        }

        public ApplicationProtocol ApplicationProtocol
        {
            get 
            {
                return ApplicationProtocol.Unknown;
            }
        }

        /// <summary>
        /// Full paths are not supported (SupportsFullPaths is false), so nothing is found.
        /// </summary>
        public IFile GetFile(string fullPath)
        {
            return null;
        }

        /// <summary>
        /// Returns null for every path, like GetFile.
        /// </summary>
        public IFolder GetFolder(string fullPath)
        {
            return null;
        }

        public bool IsMounted
        {
            get 
            {
                return true;
            }
        }

        public event MountDelegate MountEvent;
        protected virtual void raise_MountEvent()
        {
            // Copying the delegate to a local means a handler removed after the null check cannot
            // turn the call into a null invocation.
            MountDelegate handler = null;
            handler = MountEvent;

            if (null != handler)
            {
                handler();
            }
        }

        public void PackageDiagnostics( ZipFile zipFile, string tag, bool includeSensitiveInformation )
        {
        }

        public IDisposable BeginOperation()
        {
            // A null result still works in a C# using statement, which skips Dispose when the
            // resource is null.
            return null;
        }

        #endregion


        public WiaDeviceManager  DeviceManager
        {
            get {
				WiaDeviceManager result =  mDeviceManager;
				return result;
            }
        }

        #region Private Members
        /// <summary>
        /// The property set, root item and manager are held for the device's lifetime and are never
        /// replaced after construction.
        /// </summary>
        private WiaProperties           mDeviceProperties;
        private CComPtr<IWiaItem>       mWiaItemRoot;
        private WiaDeviceManager        mDeviceManager;
        #endregion
    }
}
