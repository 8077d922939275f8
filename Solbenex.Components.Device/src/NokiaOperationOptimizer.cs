/*
 * Opens a file-system session on the device when constructed and holds it until Dispose. The
 * finalizer does not dispose the session, since it is a managed object.
 */
using System;

namespace Solbenex.Components.Device
{
    internal class NokiaOperationOptimizer : IDisposable
    {
        private ConaFileSystemOpener mFileSystemOpener = null;
        private bool mDisposed;
        
        public NokiaOperationOptimizer(NokiaDevice device)
        {
            mFileSystemOpener = device.OpenFileSystem();
        }
        
        #region IDisposable Members

        ~NokiaOperationOptimizer()
        {
            Dispose(false);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (disposing)
                    mFileSystemOpener.Dispose();
                
                mDisposed = true;
            }
        }
        #endregion        
    }
}
