/*
 * Stands in for a device record store that cannot be used. Every record operation does nothing,
 * lookups return null or false, Keys is empty and IsAvailable is false. It is built only through
 * the internal constructor with a storage that is already chosen, so no device scan runs.
 * GetStorage, GetStorageRoot and IsKitKat are inherited and still report that storage and folder
 * name.
 */
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceUtilities
{
    public class LimitedRecordStorage : DeviceRecordStorage
    {
        internal LimitedRecordStorage(IStorage storage, string path, string rsFolderName)
            : base(storage, path, rsFolderName)
        {
        }
        //
        // IRecordStorage
        //

        public override void Set(string key, Stream stream, ProgressDelegate progress){}

        public override Stream Get(string key)
        {
            return null;
        }

        public override Stream Get(string key, out string checksum)
        {
            checksum = null;
            return null;
        }

        public override void Delete(string key){ }

        public override bool Exists(string key)
        {
            return false;
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool IsHidden
        {
            get { return false; }
        }

        public override IEnumerable<string> Keys
        {
            get{ return new List<string>(); }
        }

        public override IFolder GetThumbnailFolder()
        {
            return null;
        }

        public override bool IsAvailable
        {
            get { return false; }
        }
    }

}
