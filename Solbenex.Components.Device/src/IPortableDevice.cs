using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// Raised when a device's storages come or go (it was mounted or unmounted); read IsMounted
    /// for the new state.
    /// </summary>
    public delegate void MountDelegate();

    /// <summary>
    /// A connected portable device (player, phone, camera, memory stick) and its storages.
    /// </summary>
    public interface IPortableDevice
    {
        /// <summary>
        /// Identifies the device while it is connected; DeviceRemovedDelegate reports this value.
        /// </summary>
        string ID { get; }
        string Name { get; }
        string Vendor { get; }
        string Product { get; }
        string SerialNumber { get; }
        string OperatingSystemName { get; }
        string OperatingSystemVersion { get; }
        /// <summary>
        /// Name-value pairs the device reports about itself, or null.
        /// </summary>
        NameValueCollection Properties { get; }
        Image Icon { get; }
        UsbInfo UsbInfo { get; }
        PhysicalProtocol PhysicalProtocol { get; }
        ApplicationProtocol ApplicationProtocol { get; }

        /// <summary>
        /// False while the device's storages cannot be read yet (or any more); MountEvent tells
        /// when this changes.
        /// </summary>
        bool IsMounted { get; }
        event MountDelegate MountEvent;

        IEnumerable<IStorage> GetStorages();

        /// <summary>
        /// True when GetFile and GetFolder take a full path.
        /// </summary>
        bool SupportsFullPaths { get; }
        IFile GetFile(string fullPath);
        IFolder GetFolder(string fullPath);

        IEnumerable<DecoderCapabilites> GetDecoderCapabilities();
        bool SupportsPlaylists { get; }
        bool SupportsM3UPlaylist { get; }

        /// <summary>
        /// Marks the start of a group of operations on the device; disposing the result ends it.
        /// May return null.
        /// </summary>
        IDisposable BeginOperation();

        /// <summary>
        /// Adds what the device can tell about itself to a diagnostics package, under entry names
        /// starting with the tag.
        /// </summary>
        void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation);
    }
}
