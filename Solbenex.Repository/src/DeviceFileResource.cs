/*
 * Adapts a device file to IResource by forwarding name, size, modification date and reads to the
 * wrapped file. The content is reported as unencrypted unless a subclass overrides IsEncrypted.
 */
using System;
using System.IO;

using Solbenex.Components.Device;

namespace Solbenex.Repository
{
    /// <summary>
    /// <see cref="DeviceFileResource"/> wraps an <see cref="Solbenex.Components.Device.IFile"/> and makes it work as <see cref="IResource"/>.
    /// </summary>
    public class DeviceFileResource : IResource
    {
        private Solbenex.Components.Device.IFile file;

        public DeviceFileResource(Solbenex.Components.Device.IFile file)
        {
            this.file = file;
        }

        #region IResource Members

        public virtual string Name
        {
            get { return file.Name; }
        }

        public virtual ulong Size
        {
            get { return file.Size; }
        }

        public virtual Stream OpenRead()
        {
            return file.OpenRead();
        }

        /// <summary>
        /// This is virtual so a subclass can report encrypted content, and GResourceAdapter
        /// decrypts only when the wrapped resource returns true here.
        /// </summary>
        public virtual bool IsEncrypted
        {
            get { return false; }
        }

        public virtual DateTime ModificationDate
        {
            get { return file.ModificationDate; }
        }

        #endregion IResource Members
    }
}
