using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Table layout panel that paints double-buffered, so cell painting and transparent children
    /// do not flicker.
    /// </summary>
    public class ExtendedTableLayoutPanel : TableLayoutPanel
    {
        public ExtendedTableLayoutPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            UpdateStyles();
        }
    }
}
