// Stand-in for PortableDeviceTypesLib (WPD COM interop): the PortableDevicePropVariantCollection
// list of variants (object ids, persistent ids), held in memory as copies of the values added.
using System;
using System.Collections.Generic;
using PortableDeviceApiLib;

namespace PortableDeviceTypesLib
{
    public class PortableDevicePropVariantCollection : IPortableDevicePropVariantCollection
    {
        private readonly List<object> items = new List<object>();

        public void GetCount(ref uint pcElems)
        {
            pcElems = (uint)items.Count;
        }

        /// <summary>Returns a new variant; string and GUID memory in it belongs to the caller.</summary>
        public void GetAt(uint dwIndex, ref tag_inner_PROPVARIANT pValue)
        {
            pValue = PropVariants.FromObject(items[(int)dwIndex]);
        }

        /// <summary>Adds a copy of the variant's value; the caller keeps ownership of the variant.</summary>
        public void Add(ref tag_inner_PROPVARIANT pValue)
        {
            items.Add(PropVariants.ToObject(ref pValue));
        }
    }
}
