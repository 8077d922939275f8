using System.Collections.Generic;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A playlist kept on a device: a named list of the device's files.
    /// </summary>
    public interface IPlaylist
    {
        /// <summary>
        /// Setting the name renames the playlist on the device.
        /// </summary>
        string Name { get; set; }
        string FullPath { get; }
        /// <summary>
        /// Setting the list writes it to the device.
        /// </summary>
        List<IFile> Files { get; set; }
        void Delete();
    }
}
