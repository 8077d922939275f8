/*
 * Wraps a Windows Portable Devices COM device as an IPortableDevice, giving identity, protocol and
 * storage lists and forwarding device events. The constructor opens the device's content and
 * property interfaces once, and every metadata getter reads from the values fetched for the device
 * object at that point. Storages are built on the first GetStorages call and kept for the object's
 * lifetime. Dispose closes the device and releases the COM interfaces in child-to-parent order,
 * and the finalizer closes the device without releasing them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Text;

using Solbenex.Components.Common;
using PortableDeviceApiLib;

namespace Solbenex.Components.Device
{
    public class WpdPortableDevice : IPortableDevice, IDisposable
    {
        /// <summary>
        /// Set only after a Dispose pass completes without throwing, so a pass that throws leaves
        /// it false and a later Dispose runs again.
        /// </summary>
        bool mDisposed = false;

        readonly PortableDevice comDevice;
        IPortableDeviceContent comContent;
        IPortableDeviceProperties comProperties;

        readonly string deviceId;
        readonly string vid;
        readonly string pid;
        List<IStorage> storages;

        readonly WpdValues propertyValues;
        /// <summary>
        /// Holds the cookie from comDevice.Advise while a callback is registered, and null
        /// otherwise.
        /// </summary>
        String adviseCookie = null;

        MountDelegate mMountEvent = null;

        public String WpdAdviseCookie;

        public WpdPortableDevice(PortableDevice comDevice, String deviceId)
        {
            this.comDevice = comDevice;
            this.deviceId = deviceId;

            // The four characters after "vid_" (case-insensitive) become the upper-cased vendor
            // id; for example "usb#vid_abcd&pid_1234" gives "ABCD". A match at position 0 is not
            // used, and vid stays null when there is no match.
            int index = deviceId.ToLower().IndexOf("vid_");
            if (index > 0)
            {
                vid = deviceId.Substring(index + 4, 4).ToUpper();
            }
            int index2 = deviceId.ToLower().IndexOf("pid_");
            if (index2 > 0)
            {
                // Substring throws when fewer than four characters follow "pid_".
                pid = deviceId.Substring(index2 + 4, 4).ToUpper();
            }

            // comContent and comProperties are obtained here and shared with WpdStream and the
            // storage classes through WpdContent and WpdProperties.
            comDevice.Content(out comContent);
            comContent.Properties(out comProperties);

            IPortableDeviceValues values;
            // A null key collection asks for all of the device object's properties in one call.
            comProperties.GetValues(WpdTags.WPD_DEVICE_OBJECT_ID, null, out values);
            propertyValues = new WpdValues(values);
        }

        ~WpdPortableDevice()
        {
            Dispose(false);
        }

        public void Advise(IPortableDeviceEventCallback callback)
        {
            // A second Advise while a cookie is held does nothing, so only the first callback is
            // registered until Unadvise runs.
            if (String.IsNullOrEmpty(adviseCookie))
            {
                comDevice.Advise(0, callback, null, out adviseCookie);
            }
        }

        public void Unadvise()
        {
            if (!String.IsNullOrEmpty(adviseCookie))
            {
                comDevice.Unadvise(adviseCookie);
                // Clearing the cookie lets a later Advise register again.
                adviseCookie = null;
            }
        }

        #region IDevice Members

        public string ID
        {
            get { return deviceId; }
        }

        public String SerialNumber
        {
            get { return propertyValues.GetString(WpdTags.WPD_DEVICE_SERIAL_NUMBER, ""); }
        }

        public String Vendor
        {
            get { return propertyValues.GetString(WpdTags.WPD_DEVICE_MANUFACTURER, ""); }
        }

        public String Product
        {
            get { return propertyValues.GetString(WpdTags.WPD_DEVICE_MODEL, ""); }
        }

        public String OperatingSystemName
        {
            get { return ""; }
        }

        public String OperatingSystemVersion
        {
            get { return ""; }
        }

        public NameValueCollection Properties
        {
            get { return null; }
        }

        public string Name
        {
            get { return propertyValues.GetString(WpdTags.WPD_OBJECT_NAME, ""); }
        }

        public Image Icon
        {
            get { return null; }
        }

        public PhysicalProtocol PhysicalProtocol
        {
            get { return PhysicalProtocol.Unknown; }
        }

        public Common.ApplicationProtocol ApplicationProtocol
        {
            get 
            {
                ApplicationProtocol retval = ApplicationProtocol.Unknown;
                // Matched by lower-cased prefix, so "MTP: 1.00" gives MTP; an empty or
                // unrecognised protocol gives Unknown.
                String wpd_protocol = propertyValues.GetString(WpdTags.WPD_DEVICE_PROTOCOL, "").ToLower();
                if (wpd_protocol.StartsWith("mtp"))
                {
                    retval = ApplicationProtocol.MTP;
                }
                else if (wpd_protocol.StartsWith("msc"))
                {
                    retval = ApplicationProtocol.MassStorage;
                }
                return retval;
            }
        }

        public UsbInfo UsbInfo 
        {
            get { return new UsbInfo(vid, pid); }
        }

        #endregion

        /// <summary>
        /// Returns a WpdObjectEnumerator for the device object i.e. the storage objects on the device
        /// </summary>
        IEnumerable<String> StorageObjectIds
        {
            get
            {
                // Enumerates the children of the device object, which is where the device's
                // storage objects are listed.
                return new Enumerable<String>(new WpdObjectEnumerator(comContent, WpdTags.WPD_DEVICE_OBJECT_ID));
            }
        }

        public IEnumerable<IStorage> GetStorages()
        {
            // Later calls return the cached list, so storages added or removed on the device after
            // the first call are not seen.
            if (storages == null)
            {
                storages = new List<IStorage>();
                foreach (String storageObjectId in StorageObjectIds)
                {
                    // Only child ids beginning with "s" are treated as storages; others are
                    // skipped.
                    if (storageObjectId.StartsWith("s"))
                    {
                        WpdStorage storage = new WpdStorage(this, storageObjectId);
                        // Storages reporting zero capacity, or whose root folder cannot list its
                        // children, are left out.
                        if ((storage.TotalCapacity > 0) && (((WpdFolder)storage.RootFolder).CanEnumerateChildren()))
                        {
                            storages.Add(storage);
                        }
                    }
                }
            }
            return storages;
        }

        public bool SupportsFullPaths
        {
            get { return false; }
        }

        public IFile GetFile(string fullPath)
        {
            return null;
        }

        public IFolder GetFolder(string fullPath)
        {
            return null;
        }

        public IEnumerable<DecoderCapabilites> GetDecoderCapabilities()
        {
            return null;
        }

        public bool SupportsPlaylists
        {
            get { return false; }
        }

        public bool SupportsM3UPlaylist
        {
            get { return false; }
        }

        public bool IsMounted
        {
            get { return true; }
        }

        public event MountDelegate MountEvent
        {
            add
            {
                mMountEvent += value;
            }
            remove
            {
                mMountEvent -= value;
            }
        }

        /// <summary>
        /// Begins the mutually exclusive operation, but does not block until any mutex has been aquired.
        /// Instead, a mount event is triggered.
        /// </summary>
        /// <returns>null - the device is in use and will be unmounted</returns>
        public IDisposable BeginOperation()
        {
            // The handler is copied to a local first so an unsubscribe between the null test and
            // the call cannot leave a null delegate to invoke.
            MountDelegate handler = mMountEvent;
            if (handler != null)
            {
                handler();
            }
            // Callers must accept null here; the mount handlers run synchronously on the calling
            // thread before this returns.
            return null;
        }

        public void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation)
        {
        }

        public IPortableDeviceContent WpdContent
        {
            get { return comContent; }
        }
        public IPortableDeviceProperties WpdProperties
        {
            get { return comProperties; }
        }

	#region IDisposable Members

	public void Dispose()
	{
	    Dispose(true);
	    GC.SuppressFinalize(this);
	}
	private void Dispose(bool disposing)
	{
	    try
	    {
		if (!mDisposed)
		{
		    // The device is closed on both the Dispose and finalizer paths, but the COM references
		    // are released only on an explicit Dispose.
		    comDevice.Close();
		    if (disposing)
		    {
			if (comProperties != null)
			{
			    // Properties and content are released before the device they were obtained from.
			    System.Runtime.InteropServices.Marshal.ReleaseComObject(comProperties);
			}
			if (comContent != null)
			{
			    System.Runtime.InteropServices.Marshal.ReleaseComObject(comContent);
			}
			if (comDevice != null)
			{
			    System.Runtime.InteropServices.Marshal.ReleaseComObject(comDevice);
			}
		    }
		    mDisposed = true;
		}
	    }
	    catch (Exception)
	    {
	    }
	}

	#endregion
    }
}
