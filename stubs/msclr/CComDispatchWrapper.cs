// Stand-in for the CComDispatchWrapper<T> dispatch helper of the C++/CLI COM helpers (msclr::com), in which
// WiaProperties keeps a WIA property storage. The code only stores it, so it has no members.
namespace msclr.com
{
    public struct CComDispatchWrapper<T>
    {
    }
}
