// Stand-in for SharePodLib: the file system of an iPod, rooted at its drive. File operations go
// straight to System.IO on the given paths.
using System.IO;

namespace SharePodLib.IPodDevice.FileSystems
{
    public class DeviceFileSystem
    {
        private readonly string rootPath;
        private readonly string iTunesFolderPath;

        internal DeviceFileSystem(string rootPath, string iTunesFolderPath)
        {
            this.rootPath = rootPath;
            this.iTunesFolderPath = iTunesFolderPath;
        }

        /// <summary>Full path of the folder holding the iTunes database, e.g. E:\iPod_Control\iTunes.</summary>
        public string ITunesFolderPath
        {
            get { return iTunesFolderPath; }
        }

        /// <summary>Size of the volume in bytes.</summary>
        public long TotalSize
        {
            get { return new DriveInfo(rootPath).TotalSize; }
        }

        /// <summary>Free bytes on the volume available to the current user.</summary>
        public long AvailableFreeSpace
        {
            get { return new DriveInfo(rootPath).AvailableFreeSpace; }
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>Read opens an existing file, Write creates or truncates it, ReadWrite opens or creates it.</summary>
        public Stream OpenFile(string path, FileAccess access)
        {
            FileMode mode;
            switch (access)
            {
                case FileAccess.Read:
                    mode = FileMode.Open;
                    break;
                case FileAccess.Write:
                    mode = FileMode.Create;
                    break;
                default:
                    mode = FileMode.OpenOrCreate;
                    break;
            }
            return new FileStream(path, mode, access, access == FileAccess.Read ? FileShare.Read : FileShare.None);
        }
    }
}
