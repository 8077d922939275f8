// Stand-in for Infragistics.Win.EmbeddableTextBox and EmbeddableTextBoxWithUIPermissions
// (NetAdvantage WinForms): the text boxes the library's editors show while text is typed. The main
// form tests focus against them so typed keys are not taken as shortcuts.
using System.Windows.Forms;

namespace Infragistics.Win
{
    public class EmbeddableTextBox : TextBox
    {
    }

    public class EmbeddableTextBoxWithUIPermissions : EmbeddableTextBox
    {
    }
}
