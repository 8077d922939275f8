// Stand-in for the CComPtr<T> smart pointer of the C++/CLI COM helpers (msclr::com), in which WiaDevice keeps
// the root WIA item of a device. The code only stores and passes it on, so it has no members.
namespace msclr.com
{
    public struct CComPtr<T>
    {
    }
}
