// Stand-in for the WMDM COM interface IWMDMEnumStorage (an enumeration of the storages on a WMDM device). The
// code only holds a reference to it, so it has no members.
namespace WMDMOLib
{
    public interface IWMDMEnumStorage
    {
    }
}
