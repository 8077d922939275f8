// Stand-in for the WIA COM interface IProperties (the property collection of a WIA device or item). The code
// only names it as a type argument, so it has no members.
namespace WIA
{
    public interface IProperties
    {
    }
}
