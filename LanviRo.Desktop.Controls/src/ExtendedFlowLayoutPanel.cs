/*
 * Enables double-buffered user painting on a FlowLayoutPanel so it repaints from an off-screen
 * buffer, reducing flicker.
 */
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    public class ExtendedFlowLayoutPanel : FlowLayoutPanel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExtendedFlowLayoutPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
        }
    }
}
