using System;
using System.Collections.Generic;
using msclr.com;
using WIA;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// Would walk the child items of a WIA device's root item as the device's storages. The WIA
    /// storage class of the original module is not among the parts and no WIA item can be had here
    /// (the root item is a stand-in without children), so the enumeration is empty.
    /// </summary>
    class WiaStorageEnumerator : IEnumerator<IStorage>
    {
        private readonly WiaDevice mDevice;
        private readonly CComPtr<IWiaItem> mWiaItemRoot;

        public WiaStorageEnumerator(WiaDevice device, CComPtr<IWiaItem> wiaItemRoot)
        {
            mDevice = device;
            mWiaItemRoot = wiaItemRoot;
        }

        public IStorage Current
        {
            get { throw new InvalidOperationException(); }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
        }
    }
}
