// Stand-in for the WMDM COM interface IWMDMStorage (a file or folder on a WMDM device). The code only holds
// references to it, so it has no members.
namespace WMDMOLib
{
    public interface IWMDMStorage
    {
    }
}
