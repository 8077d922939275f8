using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceAdapters;
using Solbenex.Components.DeviceUtilities;

namespace Solbenex.Repository
{
    /// <summary>
    /// Repository of a PSP: a device repository whose media keep their thumbnails in side files
    /// with the same path and a .THM extension. The side files are not listed as media.
    /// </summary>
    public class PspRepository : DeviceRepository
    {
        private const string ThumbnailExtension = ".THM";

        public PspRepository(IPortableDevice device, Adapter adapter)
            : base(device, adapter, AdapterPersistence.Get(device, Identifiers.InstanceId(device)))
        {
        }

        protected override IEnumerator<IFile> CreateMediaFilterEnumerator(IEnumerator<IFile> fileEnumerator)
        {
            return new PredicateEnumerator<IFile>(fileEnumerator,
                file => !string.Equals(Path.GetExtension(file.Name), ThumbnailExtension, StringComparison.OrdinalIgnoreCase));
        }

        protected override IMedia CreateMedia(IFile file)
        {
            return new PspMedia(syncStorage, file, this);
        }
    }
}
