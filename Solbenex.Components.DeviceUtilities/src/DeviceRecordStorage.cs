/*
 * Implements a key/value record store as a folder of files on a portable device, with one file per
 * key. The public constructor scans each storage of a mounted device, settles on a folder name for
 * each one and keeps the storage whose folder holds the newest music-data file, falling back to
 * the largest storage. Record operations then go through GetRecordStoreFolder, which resolves the
 * folder under that storage and creates it when the root is writable, and GetRecordStoreFile,
 * which looks up one key in it. Subclasses override these to change how lookups work.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceUtilities
{
    public class DeviceRecordStorage : IRecordStorage
    {
        private const string LanviRoRSFolder = ".lanviRo";
        private const string OldLanviRoRSFolder = "lanviRoRS";
        private const string HoneycombDoubleTwisRSFolder = "lanviRo";
        private const string KitKatLanviRoFolder = "Android/data/com.lanviRo.androidPlayer/files/lanviRo";
        private const string ThumbnailFolder = "thumbnails";
        private const string HiddenVolumeFileName = "hiddenVolume";
        private const string MusicDataFileName = "androidPlayer";

        protected readonly IStorage fixedStorage;
        private readonly string folderPath;
        protected readonly string recordStoreFolderName = DeviceRecordStorage.LanviRoRSFolder;


        /// <summary>
        /// Builds a store over a storage and folder name that are already chosen, skipping the
        /// device scan; LimitedRecordStorage uses it.
        /// </summary>
        protected DeviceRecordStorage(IStorage storage, string path, string rsFolderName)
        {
            fixedStorage = storage;
            folderPath = path;
            recordStoreFolderName = rsFolderName;
        }

        /// <summary>
        /// Probes the known folder names in a fixed order (the KitKat path, then "lanviRo", then
        /// ".lanviRo") and returns the first one that exists. If none exists, the default is
        /// "lanviRo" for MTP devices and ".lanviRo" otherwise, and a folder with the old
        /// "lanviRoRS" name is renamed to that default, so this lookup can change the device. Any
        /// exception is logged and yields null.
        /// </summary>
        public string GetRecordStoreFolderName(IPortableDevice device, IStorage storage)
        {
            try
            {
                IFolder rootFolder = storage.RootFolder;

                IFolder dtFolder = DevicePath.GetFolder(rootFolder, KitKatLanviRoFolder);
                if (dtFolder != null)
                    return KitKatLanviRoFolder;

                dtFolder = DevicePath.GetFolder(rootFolder, HoneycombDoubleTwisRSFolder);
                if (dtFolder != null)
                    return HoneycombDoubleTwisRSFolder;

                dtFolder = DevicePath.GetFolder(rootFolder, LanviRoRSFolder);
                if (dtFolder != null)
                    return LanviRoRSFolder;

                string rsFolder = (device.ApplicationProtocol == ApplicationProtocol.MTP) ? HoneycombDoubleTwisRSFolder : LanviRoRSFolder;
                // upgrade from old folder name
                dtFolder = DevicePath.GetFolder(rootFolder, OldLanviRoRSFolder);
                if (dtFolder != null)
                    dtFolder.Name = rsFolder;
                return rsFolder;
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Solbenex.DeviceRecordStorage()");
            }
            return null;
        }

        public DeviceRecordStorage(IPortableDevice device, string folderPath)
        {
            // A null path becomes empty, so Path.Combine later yields just the record folder name.
            if (folderPath == null)
                folderPath = string.Empty;
            this.folderPath = folderPath;

            if (device.IsMounted)
            {
                DateTime musicDataDate = DateTime.MinValue;
                // Among storages whose record folder holds the music-data file, the first one
                // found wins. A later one replaces it only with a strictly newer modification
                // date, and recordStoreFolderName follows whichever storage is chosen.
                foreach (IStorage storage in device.GetStorages())
                {
                    string folderName = GetRecordStoreFolderName(device, storage);
                    if (folderName != null)
                    {
                        IFolder dtFolder = DevicePath.GetFolder(storage.RootFolder, folderName);
                        if (dtFolder != null)
                        {
                            IFile metaFile = dtFolder.GetFile(MusicDataFileName);
                            if (metaFile != null)
                            {
                                if ((fixedStorage == null) || (DateTime.Compare(metaFile.ModificationDate, musicDataDate) > 0))
                                {
                                    fixedStorage = storage;
                                    musicDataDate = metaFile.ModificationDate;
                                    recordStoreFolderName = folderName;
                                }
                            }
                        }
                    }
                }

                // If no storage has a music-data file, the largest storage is used. On an
                // unmounted device fixedStorage stays null.
                if (fixedStorage == null)
                {
                    // if there already is a lanviRo record storage
                    // it may be on a storage that's being ignored 
                    fixedStorage = StorageUtility.FindLargestStorage(device);
                    if (fixedStorage != null)
                        recordStoreFolderName = GetRecordStoreFolderName(device, fixedStorage);
                }
            }
        }

        //
        // IRecordStorage
        //

        public virtual void Set(string key, Stream stream, ProgressDelegate progress)
        {
            // Any existing file is removed first. Passing length 0 and no metadata lets CopyStream
            // use the stream's remaining length when the stream can seek.
            Delete(key);
            StreamUtility.CopyStream(stream, 0, null, GetRecordStoreFolder(), key, progress);
        }
        
        public virtual Stream Get(string key)
        {
            Stream stream = null;
            IFile file = GetRecordStoreFile(key);
            if (file != null)
                stream = file.OpenRead();
            return stream;
        }

        public virtual Stream Get(string key, out string checksum)
        {
            Stream stream = null;
            checksum = null;
            IFile file = GetRecordStoreFile(key);
            if (file != null)
            {
                stream = file.OpenRead();
                checksum = file.Checksum;
            }
            return stream;
        }

        public virtual void Delete(string key)
        {
            IFile file = GetRecordStoreFile(key);
            if (file != null)
                file.Delete();
        }

        public virtual bool Exists(string key)
        {
            return GetRecordStoreFile(key) != null;
        }

        /// <summary>
        /// Reports read-only when the record folder can be neither found nor created.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                bool readOnly = true;
                IFolder folder = GetRecordStoreFolder();
                if (folder != null)
                    readOnly = folder.ReadOnly;
                return readOnly;
            }
        }

        public virtual bool IsHidden
        {
            get
            {
                // The volume counts as hidden when a "hiddenVolume" record exists.
                return Exists(DeviceRecordStorage.HiddenVolumeFileName);
            }
        }

        public virtual IEnumerable<string> Keys
        {
            get
            {
                List<string> keys = new List<string>();
                // Every file name in the record folder becomes a key, including internal records
                // such as the hidden-volume marker.
                IEnumerable<IFile> files = GetRecordStoreFolder().GetFiles();
                foreach (IFile file in files)
                    keys.Add(file.Name);
                return keys;
            }
        }

        public virtual IFolder GetThumbnailFolder()
        {
            return DevicePath.CreateFolder(GetRecordStoreFolder(), DeviceRecordStorage.ThumbnailFolder);
        }

        public virtual IFolder GetStorageRoot()
        {
            return fixedStorage.RootFolder;
        }

        public IStorage GetStorage()
        {
            return fixedStorage;
        }

        public virtual bool IsAvailable
        {
            get
            {
                // Any exception while resolving or creating the folder is swallowed and reported
                // as unavailable.
                try
                {
                    if (GetRecordStoreFolder() != null)
                        return true;
                }
                catch
                {
                }
                return false;
            }
        }

        //
        // Utility methods
        //

        protected virtual IFolder GetRecordStoreFolder()
        {
            // Example: with folderPath "" and ".lanviRo", the combined name is ".lanviRo". The
            // replace turns platform separators into '/', so DevicePath splits every path on '/',
            // including the KitKat path.
            return GetRecordStoreFolder(Path.Combine(folderPath, recordStoreFolderName).Replace(Path.DirectorySeparatorChar, '/'));
        }

        private IFolder GetRecordStoreFolder(string name)
        {
            IFolder rsFolder = DevicePath.GetFolder(GetStorageRoot(), name);
            // Lookups create the folder as a side effect on writable storage, which is why Get and
            // Exists can change the device.
            if ((rsFolder == null) && (!GetStorageRoot().ReadOnly))
                rsFolder = DevicePath.CreateFolder(GetStorageRoot(), name);
            return rsFolder;
        }

        protected virtual IFile GetRecordStoreFile(string key)
        {
            IFile file = null;
            IFolder rsFolder = GetRecordStoreFolder();
            if (rsFolder != null)
                file = DevicePath.GetFile(rsFolder, key);
            return file;
        }

        public bool IsKitKat()
        {
            // True when the chosen folder is the KitKat app-data path.
            return DeviceRecordStorage.KitKatLanviRoFolder.Equals(recordStoreFolderName);
        }

        public DeviceRecordStorage GetLimitedRecordStorage()
        {
            // Returns a no-op store over the same storage, path and folder name; the message is
            // logged on every call.
            ErrorLog.Default.WriteMessage("Device record stroage not available!");
            return new LimitedRecordStorage(fixedStorage, folderPath, recordStoreFolderName);
        }
    }
}
