// Stand-in for the WIA COM interface IWiaItem (an item of a WIA device's item tree). The code only names it
// as a type argument, so it has no members.
namespace WIA
{
    public interface IWiaItem
    {
    }
}
