using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Panel that paints double-buffered and repaints on resize, so the owner-drawn panels built on
    /// it (dividers, shadows, captions, the video pane) do not flicker.
    /// </summary>
    public class ExtendedPanel : Panel
    {
        public ExtendedPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            UpdateStyles();
        }
    }
}
