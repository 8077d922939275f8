using System.Runtime.InteropServices;
using WMDMOLib;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The walking half of WmdmStorageObjectEnumerator: one storage is fetched per MoveNext, and
    /// the enumeration is released with the enumerator.
    /// </summary>
    partial class WmdmStorageObjectEnumerator
    {
        public bool MoveNext()
        {
            IWMDMStorage storage;
            uint fetched;
            mEnumStorage.Next(1, out storage, out fetched);
            mCurrent = fetched == 1 ? storage : null;
            return mCurrent != null;
        }

        public void Reset()
        {
            mEnumStorage.Reset();
            mCurrent = null;
        }

        private void ReleaseStorage()
        {
            if (mCurrent != null && Marshal.IsComObject(mCurrent))
            {
                Marshal.ReleaseComObject(mCurrent);
            }
            mCurrent = null;
            if (mEnumStorage != null && Marshal.IsComObject(mEnumStorage))
            {
                Marshal.ReleaseComObject(mEnumStorage);
            }
            mEnumStorage = null;
        }
    }
}
