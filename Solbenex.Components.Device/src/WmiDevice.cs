/*
 * Stands in for a USB device before a fuller device object exists for it, forwarding each call
 * once DelegateDevice is set. Until then it answers from its own data: the device id as the name,
 * the USB vendor and product ids, and empty, null, false or Unknown for everything else.
 * MountEvent is raised only from the DelegateDevice setter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A phone that WMI sees on the USB bus before (or without) its storage showing up as a
    /// device of the delegate device manager. Identity comes from the USB ids; everything else
    /// comes from the delegate device once it is attached. Attaching or detaching the delegate
    /// mounts or unmounts this device and raises MountEvent.
    /// </summary>
    public class WmiDevice : IPortableDevice
    {
        private readonly string deviceId;
        private readonly string vid;
        private readonly string pid;
        /// <summary>
        /// Null while no device is attached. Every member checks it on each call, because it can be
        /// replaced or cleared at any time.
        /// </summary>
        private IPortableDevice delegateDevice;

        public WmiDevice(string deviceId, string vid, string pid)
        {
            this.deviceId = deviceId;
            this.vid = vid;
            this.pid = pid;
        }

        public IPortableDevice DelegateDevice
        {
            get { return delegateDevice; }
            set
            {
                // The event fires on every set, including a set to null or to the same device. The
                // handler is copied to a local first, so an unsubscribe between the check and the
                // call can't leave a null delegate to invoke.
                delegateDevice = value;
                MountDelegate handler = MountEvent;
                if (handler != null)
                {
                    handler();
                }
            }
        }

        public string ID
        {
            get { return deviceId; }
        }

        public string Name
        {
            // Falls back to the WMI device id, so the device has a name to show before a delegate
            // is attached.
            get { return delegateDevice != null ? delegateDevice.Name : deviceId; }
        }

        public string Vendor
        {
            get { return delegateDevice != null ? delegateDevice.Vendor : ""; }
        }

        public string Product
        {
            get { return delegateDevice != null ? delegateDevice.Product : ""; }
        }

        public string SerialNumber
        {
            get { return delegateDevice != null ? delegateDevice.SerialNumber : ""; }
        }

        public string OperatingSystemName
        {
            get { return delegateDevice != null ? delegateDevice.OperatingSystemName : ""; }
        }

        public string OperatingSystemVersion
        {
            get { return delegateDevice != null ? delegateDevice.OperatingSystemVersion : ""; }
        }

        public NameValueCollection Properties
        {
            // Without a delegate, Properties and Icon are null, while the collection getters below
            // return empty lists.
            get { return delegateDevice != null ? delegateDevice.Properties : null; }
        }

        public Image Icon
        {
            get { return delegateDevice != null ? delegateDevice.Icon : null; }
        }

        public UsbInfo UsbInfo
        {
            // A new UsbInfo is built on every call from the ids given at construction; it never
            // comes from the delegate.
            get { return new UsbInfo(vid, pid); }
        }

        public PhysicalProtocol PhysicalProtocol
        {
            // Always USB, whatever the delegate reports.
            get { return PhysicalProtocol.Usb; }
        }

        public ApplicationProtocol ApplicationProtocol
        {
            get { return delegateDevice != null ? delegateDevice.ApplicationProtocol : ApplicationProtocol.Unknown; }
        }

        public bool IsMounted
        {
            get { return delegateDevice != null && delegateDevice.IsMounted; }
        }

        public event MountDelegate MountEvent;

        public IEnumerable<IStorage> GetStorages()
        {
            return delegateDevice != null ? delegateDevice.GetStorages() : new List<IStorage>();
        }

        public bool SupportsFullPaths
        {
            get { return delegateDevice != null && delegateDevice.SupportsFullPaths; }
        }

        public IFile GetFile(string fullPath)
        {
            return delegateDevice != null ? delegateDevice.GetFile(fullPath) : null;
        }

        public IFolder GetFolder(string fullPath)
        {
            return delegateDevice != null ? delegateDevice.GetFolder(fullPath) : null;
        }

        public IEnumerable<DecoderCapabilites> GetDecoderCapabilities()
        {
            return delegateDevice != null ? delegateDevice.GetDecoderCapabilities() : new List<DecoderCapabilites>();
        }

        public bool SupportsPlaylists
        {
            get { return delegateDevice != null && delegateDevice.SupportsPlaylists; }
        }

        public bool SupportsM3UPlaylist
        {
            get { return delegateDevice != null && delegateDevice.SupportsM3UPlaylist; }
        }

        public IDisposable BeginOperation()
        {
            // Returns null without a delegate. A using statement accepts null, so callers can wrap
            // operations either way.
            return delegateDevice != null ? delegateDevice.BeginOperation() : null;
        }

        public void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation)
        {
            if (delegateDevice != null)
            {
                delegateDevice.PackageDiagnostics(zipFile, tag, includeSensitiveInformation);
            }
        }
    }
}
