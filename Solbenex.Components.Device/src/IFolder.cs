using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A folder on a device storage.
    /// </summary>
    public interface IFolder : IStorageObject
    {
        /// <summary>
        /// The sub folders, then the files.
        /// </summary>
        IEnumerable<IStorageObject> GetStorageObjects();
        IEnumerable<IFolder> GetFolders();
        IEnumerable<IFile> GetFiles();
        IEnumerable<IPlaylist> GetPlaylists();

        /// <summary>
        /// Returns the sub folder of that name, or null.
        /// </summary>
        IFolder GetFolder(string folderName);
        /// <summary>
        /// Returns the file of that name in this folder, or null.
        /// </summary>
        IFile GetFile(string fileName);

        /// <summary>
        /// Returns the sub folder of that name, making it when it does not exist.
        /// </summary>
        IFolder CreateFolder(string folderName);
        /// <summary>
        /// Makes a file and returns the stream its content is written to; the caller disposes
        /// it. Returns null when the device cannot take a stream; WriteFile then copies a file.
        /// </summary>
        Stream CreateFile(string fileName, long fileSize, FileFormat fileFormat);
        Stream CreateFile(string fileName, long fileSize, IMetadata metadata);
        /// <summary>
        /// Copies a file of this computer into the folder under the given name.
        /// </summary>
        void WriteFile(string sourceFilePath, string sinkFileName, ProgressDelegate progress);
        IPlaylist CreatePlaylist(string name);
    }
}
