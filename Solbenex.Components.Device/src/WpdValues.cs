/*
 * Wraps a COM property-value collection in typed getters and setters, each passing the key by
 * reference to the matching IPortableDeviceValues call. Getters that take a default catch the
 * COMException raised by a failing lookup. Dispose releases the COM object once.
 */
using System;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// Typed access to a WPD property bag. The getters without a default throw when the property
    /// is missing; those with a default return it then.
    /// </summary>
    public class WpdValues : IDisposable
    {
        private const ushort VT_DATE = 7;

        /// <summary>
        /// Set to null by Dispose, so any getter or setter called afterwards throws a
        /// NullReferenceException.
        /// </summary>
        private IPortableDeviceValues values;

        public WpdValues(IPortableDeviceValues values)
        {
            this.values = values;
        }

        public IPortableDeviceValues ComValues
        {
            get { return values; }
        }

        public string GetString(_tagpropertykey key)
        {
            string value;
            // key is a by-value copy, so passing it by ref to the COM call can't change the
            // caller's key.
            values.GetStringValue(ref key, out value);
            return value;
        }

        public string GetString(_tagpropertykey key, string defaultValue)
        {
            try
            {
                return GetString(key);
            }
            catch (COMException)
            {
                // Only COMException is caught; other exceptions still reach the caller.
                return defaultValue;
            }
        }

        public void SetString(_tagpropertykey key, string value)
        {
            values.SetStringValue(ref key, value);
        }

        public ulong GetULong(_tagpropertykey key)
        {
            ulong value;
            values.GetUnsignedLargeIntegerValue(ref key, out value);
            return value;
        }

        public ulong GetULong(_tagpropertykey key, ulong defaultValue)
        {
            try
            {
                return GetULong(key);
            }
            catch (COMException)
            {
                return defaultValue;
            }
        }

        public void SetULong(_tagpropertykey key, ulong value)
        {
            values.SetUnsignedLargeIntegerValue(ref key, value);
        }

        public bool GetBool(_tagpropertykey key)
        {
            int value;
            values.GetBoolValue(ref key, out value);
            // The COM call returns the flag as an int. Any nonzero value counts as true, and
            // SetBool writes 1 or 0.
            return value != 0;
        }

        public void SetBool(_tagpropertykey key, bool value)
        {
            values.SetBoolValue(ref key, value ? 1 : 0);
        }

        public Guid GetGuid(_tagpropertykey key)
        {
            Guid value;
            values.GetGuidValue(ref key, out value);
            return value;
        }

        /// <summary>
        /// Reads a date property (an OLE automation date).
        /// </summary>
        public DateTime GetDateTime(_tagpropertykey key)
        {
            tag_inner_PROPVARIANT variant;
            values.GetValue(ref key, out variant);
            // Checked before reading the date field, which holds a valid date only for this
            // variant type.
            if (variant.vt != VT_DATE)
            {
                throw new COMException("Property " + key + " is not a date.", unchecked((int)0x80020005));
            }
            // FromOADate turns the double count of days into a DateTime whose Kind is Unspecified.
            return DateTime.FromOADate(variant.date);
        }

        public void Dispose()
        {
            // Only a real COM object is released, so a managed implementation of the interface is
            // left alone. Clearing the field makes a second Dispose do nothing.
            if (values != null && Marshal.IsComObject(values))
            {
                Marshal.ReleaseComObject(values);
            }
            values = null;
        }
    }
}
