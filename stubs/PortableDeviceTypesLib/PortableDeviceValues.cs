// Stand-in for PortableDeviceTypesLib (WPD COM interop): the PortableDeviceValues property bag,
// held in memory. A missing key fails with HRESULT_FROM_WIN32(ERROR_NOT_FOUND) and a value of
// another type with DISP_E_TYPEMISMATCH, as COMExceptions.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace PortableDeviceTypesLib
{
    public class PortableDeviceValues : IPortableDeviceValues
    {
        private readonly Dictionary<_tagpropertykey, object> values = new Dictionary<_tagpropertykey, object>();

        public void SetStringValue(ref _tagpropertykey key, string Value)
        {
            values[key] = Value;
        }

        public void GetStringValue(ref _tagpropertykey key, out string pValue)
        {
            pValue = Get<string>(key);
        }

        public void SetGuidValue(ref _tagpropertykey key, ref Guid Value)
        {
            values[key] = Value;
        }

        public void GetGuidValue(ref _tagpropertykey key, out Guid pValue)
        {
            pValue = Get<Guid>(key);
        }

        public void SetUnsignedLargeIntegerValue(ref _tagpropertykey key, ulong Value)
        {
            values[key] = Value;
        }

        public void GetUnsignedLargeIntegerValue(ref _tagpropertykey key, out ulong pValue)
        {
            pValue = Get<ulong>(key);
        }

        public void SetBoolValue(ref _tagpropertykey key, int Value)
        {
            values[key] = Value != 0;
        }

        public void GetBoolValue(ref _tagpropertykey key, out int pValue)
        {
            pValue = Get<bool>(key) ? 1 : 0;
        }

        /// <summary>Stores a copy of the variant's value; the caller keeps ownership of the variant.</summary>
        public void SetValue(ref _tagpropertykey key, ref tag_inner_PROPVARIANT pValue)
        {
            values[key] = PropVariants.ToObject(ref pValue);
        }

        /// <summary>Returns a new variant; string and GUID memory in it belongs to the caller.</summary>
        public void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pValue)
        {
            object value;
            if (!values.TryGetValue(key, out value))
            {
                throw new COMException("Property " + key + " is not set.", PropVariants.E_NOT_FOUND);
            }
            pValue = PropVariants.FromObject(value);
        }

        private T Get<T>(_tagpropertykey key)
        {
            object value;
            if (!values.TryGetValue(key, out value))
            {
                throw new COMException("Property " + key + " is not set.", PropVariants.E_NOT_FOUND);
            }
            if (!(value is T))
            {
                throw new COMException("Property " + key + " does not hold a " + typeof(T).Name + ".", PropVariants.E_TYPE_MISMATCH);
            }
            return (T)value;
        }
    }
}
