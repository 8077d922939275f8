// Stand-in for PortableDeviceApiLib (WPD COM interop): the PROPERTYKEY value type that names a
// device property, a format id plus a property id.
using System;

namespace PortableDeviceApiLib
{
    public struct _tagpropertykey : IEquatable<_tagpropertykey>
    {
        public Guid fmtid;
        public uint pid;

        public bool Equals(_tagpropertykey other)
        {
            return fmtid == other.fmtid && pid == other.pid;
        }

        public override bool Equals(object obj)
        {
            return obj is _tagpropertykey && Equals((_tagpropertykey)obj);
        }

        public override int GetHashCode()
        {
            return fmtid.GetHashCode() ^ (int)pid;
        }

        public override string ToString()
        {
            return fmtid.ToString("B") + " " + pid;
        }
    }
}
