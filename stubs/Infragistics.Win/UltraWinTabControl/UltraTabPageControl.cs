// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabPageControl and
// UltraTabSharedControlsPage (NetAdvantage WinForms): the page holding a tab's controls, a WinForms
// TabPage, and the page for controls common to all tabs, which here is kept but not shown.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabControl
{
    public class UltraTabPageControl : TabPage
    {
    }

    public class UltraTabSharedControlsPage : Panel
    {
    }
}
