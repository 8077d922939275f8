using Solbenex.Components.Crypto;
using Solbenex.Components.Device;

namespace Solbenex.Repository
{
    /// <summary>
    /// <see cref="GracenoteFileResource"/> wraps an <see cref="Solbenex.Components.Device.IFile"/> and makes it work as <see cref="IResource"/>.
    /// </summary>
    public class GracenoteFileResource : DeviceFileResource
    {
        public GracenoteFileResource(Solbenex.Components.Device.IFile file) : base(file)
        {
        }

        #region IResource Members

        /// <summary>
        /// Always true, so a reader such as GResourceAdapter decrypts the contents instead of
        /// returning them raw.
        /// </summary>
        public override bool IsEncrypted
        {
            get { return true; }
        }

        #endregion IResource Members
    }
}
