/*
 * Wraps a WMDM storage enumeration as a typed enumerator of IWMDMStorage. Explicit disposal
 * releases the storage once, guarded by mDisposed, while the finalizer releases it without that
 * guard. Current throws while no item is held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WMDMOLib;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// Enumerates the storage objects of a device storage enumeration
    /// </summary>

    partial class WmdmStorageObjectEnumerator : IEnumerator<IWMDMStorage>
    {
        private IWMDMEnumStorage mEnumStorage;
        /// <summary>
        /// Null means no item is held, so Current throws.
        /// </summary>
        private IWMDMStorage mCurrent;
        private bool mDisposed;


        public WmdmStorageObjectEnumerator(IWMDMEnumStorage enumStorage)
        {
            mEnumStorage = enumStorage;
            mCurrent = null;
            mDisposed = false;
        }

        ~WmdmStorageObjectEnumerator()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Finalization is skipped because the storage has already been released.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                CleanUp();
            }
            else
            {
                // The finalizer path releases without checking or setting mDisposed.
                ReleaseStorage();
            }
        }

        private void CleanUp()
        {
            if (!mDisposed)
            {
                ReleaseStorage();
                mDisposed = true;
            }
        }


        public virtual IWMDMStorage Current
        {
            get
            {
                if (mCurrent == null)
                    throw new InvalidOperationException();

                return mCurrent;
            }
        }
        object IEnumerator.Current
        {
            get
            {
                // Non-generic access returns the same item and throws in the same case.
                return Current;
            }
        }
    }
}
