using System;
using System.Collections.Generic;
using System.IO;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// Stand-in for Windows' list of drives (System.IO.DriveInfo) in the mass-storage code of this
    /// assembly, whose files name DriveInfo with "using System.IO" and so get this class. Every
    /// drive of the machine is passed on to System.IO.DriveInfo as it is. A USB mass-storage
    /// device can't be had on every machine, so a folder stands for one: the folder named by the
    /// environment variable LANVIRO_MSC_FOLDER is listed, while it exists, as a connected
    /// removable drive whose name is the folder's full path with a trailing separator. The MSC
    /// classes then read and write real files in it. The class is public because
    /// MSCDevice.IsPortable takes one.
    /// </summary>
    public sealed class DriveInfo
    {
        /// <summary>
        /// The environment variable naming the folder that stands for a removable drive.
        /// </summary>
        public const string StandInFolderVariable = "LANVIRO_MSC_FOLDER";

        private static readonly StringComparison PathComparison =
            Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        private readonly System.IO.DriveInfo drive;
        private readonly string standInRoot;

        public DriveInfo(string driveName)
        {
            string root = StandInRoot;
            if (root != null && string.Equals(TrimSeparators(Path.GetFullPath(driveName)), TrimSeparators(root), PathComparison))
            {
                standInRoot = root;
            }
            else
            {
                drive = new System.IO.DriveInfo(driveName);
            }
        }

        private DriveInfo(System.IO.DriveInfo drive)
        {
            this.drive = drive;
        }

        /// <summary>
        /// The machine's drives, and the stand-in folder's drive while the folder exists.
        /// </summary>
        public static DriveInfo[] GetDrives()
        {
            List<DriveInfo> drives = new List<DriveInfo>();
            foreach (System.IO.DriveInfo systemDrive in System.IO.DriveInfo.GetDrives())
            {
                drives.Add(new DriveInfo(systemDrive));
            }
            string root = StandInRoot;
            if (root != null && Directory.Exists(root))
            {
                drives.Add(new DriveInfo(root));
            }
            return drives.ToArray();
        }

        /// <summary>
        /// Like Path.GetPathRoot, but a path inside the stand-in folder has the folder as its
        /// root: "&lt;folder&gt;/Music/a.mp3" gives "&lt;folder&gt;/", and the folder itself given without
        /// a trailing separator gives itself (as "E:" gives "E:").
        /// </summary>
        public static string GetPathRoot(string path)
        {
            string root = StandInRoot;
            if (root != null)
            {
                if (string.Equals(path, TrimSeparators(root), PathComparison))
                {
                    return path;
                }
                if (path.StartsWith(root, PathComparison))
                {
                    return path.Substring(0, root.Length);
                }
            }
            return Path.GetPathRoot(path);
        }

        public string Name
        {
            get { return standInRoot ?? drive.Name; }
        }

        public DriveType DriveType
        {
            get { return standInRoot != null ? DriveType.Removable : drive.DriveType; }
        }

        public bool IsReady
        {
            get { return standInRoot != null ? Directory.Exists(standInRoot) : drive.IsReady; }
        }

        public string VolumeLabel
        {
            get { return standInRoot != null ? Path.GetFileName(TrimSeparators(standInRoot)) : drive.VolumeLabel; }
        }

        /// <summary>
        /// The stand-in drive reports the size of the file system that holds its folder.
        /// </summary>
        public long TotalSize
        {
            get { return standInRoot != null ? HostDrive(standInRoot).TotalSize : drive.TotalSize; }
        }

        public long AvailableFreeSpace
        {
            get { return standInRoot != null ? HostDrive(standInRoot).AvailableFreeSpace : drive.AvailableFreeSpace; }
        }

        /// <summary>
        /// The stand-in folder's full path with one trailing separator, or null when the variable
        /// is not set.
        /// </summary>
        private static string StandInRoot
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(StandInFolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    return null;
                }
                return TrimSeparators(Path.GetFullPath(folder)) + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// The machine's drive whose root is the longest start of the path.
        /// </summary>
        private static System.IO.DriveInfo HostDrive(string path)
        {
            System.IO.DriveInfo host = null;
            foreach (System.IO.DriveInfo systemDrive in System.IO.DriveInfo.GetDrives())
            {
                string name = systemDrive.Name;
                bool contains = path.StartsWith(name, PathComparison) &&
                    (name.EndsWith(Path.DirectorySeparatorChar.ToString()) || path.Length == name.Length || path[name.Length] == Path.DirectorySeparatorChar);
                if (contains && (host == null || name.Length > host.Name.Length))
                {
                    host = systemDrive;
                }
            }
            if (host == null)
            {
                throw new IOException("No drive holds " + path);
            }
            return host;
        }

        private static string TrimSeparators(string path)
        {
            string trimmed = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The file system root keeps its separator.
            return trimmed.Length == 0 || trimmed.EndsWith(Path.VolumeSeparatorChar.ToString()) ? path : trimmed;
        }
    }
}
