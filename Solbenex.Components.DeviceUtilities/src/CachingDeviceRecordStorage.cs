/*
 * Wraps DeviceRecordStorage and remembers the storage root, the record folder and each record file
 * once they have been found, so repeated calls do not walk the device again. The base class's
 * virtual calls go through these overrides, so base operations such as Get, Exists and Set use the
 * cache too. ClearCache drops everything, and the next call queries the device again.
 */
using System.Collections.Generic;

using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceUtilities
{
    public class CachingDeviceRecordStorage : DeviceRecordStorage
    {
        private IFolder recordStorageFolder;
        private IFolder rootFolder;
        /// <summary>
        /// Only files that were found are stored, so a missing key is looked up on the device on
        /// every call.
        /// </summary>
        private IDictionary<string, IFile> fileTable = new Dictionary<string, IFile>();
        

        public CachingDeviceRecordStorage(IPortableDevice device, string folderPath)
            : base(device, folderPath)
        {
        }

        public override IFolder GetStorageRoot()
        {
            if (rootFolder == null)
            {
                rootFolder = base.GetStorageRoot();
            }
            return rootFolder;
        }

        protected override IFolder GetRecordStoreFolder()
        {
            if (recordStorageFolder == null)
            {
                recordStorageFolder = base.GetRecordStoreFolder();
            }
            return recordStorageFolder;
        }

        protected override IFile GetRecordStoreFile(string key)
        {
            if (fileTable.ContainsKey(key))
            {
                return fileTable[key];
            }

            IFile file = base.GetRecordStoreFile(key);
            if (file != null)
            {
                fileTable[key] = file;
            }

            return file;
        }

        public override void Delete(string key)
        {
            // The cache entry goes before the device file, so a later lookup cannot return the
            // deleted file. The base Set calls this override first, so a rewritten key is fetched
            // fresh.
            IFile file = GetRecordStoreFile(key);
            if (file != null)
            {
                fileTable.Remove(key);
                file.Delete();
            }
        }

        public void ClearCache()
        {
            rootFolder = null;
            recordStorageFolder = null;
            fileTable.Clear();
        }
    }
}
