using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Panel with a transparent background: the parent shows through wherever the panel's own
    /// Paint handlers draw nothing.
    /// </summary>
    public class TransparentPanel : Panel
    {
        public TransparentPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
        }
    }
}
