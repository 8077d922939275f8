// Stand-in for Infragistics.Win.UltraWinTabs.TabLayoutStyle (NetAdvantage WinForms): how tabs are
// laid out; the designers set plain numbers, kept as given.
namespace Infragistics.Win.UltraWinTabs
{
    public enum TabLayoutStyle
    {
        Default = 0
    }
}
