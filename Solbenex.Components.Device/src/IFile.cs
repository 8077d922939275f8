using System;
using System.Drawing;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A file on a device storage.
    /// </summary>
    public interface IFile : IStorageObject
    {
        /// <summary>
        /// Size in bytes.
        /// </summary>
        ulong Size { get; }
        DateTime ModificationDate { get; }
        DateTime CreationDate { get; }
        /// <summary>
        /// The metadata the device keeps for the file, or null.
        /// </summary>
        IMetadata Metadata { get; }
        MediaType Type { get; }
        /// <summary>
        /// A checksum of the content when the device gives one, else null or empty.
        /// </summary>
        string Checksum { get; }
        /// <summary>
        /// Opens the content for reading; the caller disposes the stream.
        /// </summary>
        Stream OpenRead();
        /// <summary>
        /// The thumbnail the device keeps for the file, or null.
        /// </summary>
        Image GetThumbnail();
    }
}
