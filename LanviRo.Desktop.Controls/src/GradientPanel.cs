/*
 * Paints a panel's background as a vertical linear gradient from GradientStartColor at the top to
 * GradientStopColor at the bottom, white to light gray by default.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Panel whose background runs from GradientStartColor at the top to GradientStopColor at the
    /// bottom.
    /// </summary>
    public class GradientPanel : ExtendedPanel
    {
        public GradientPanel()
        {
            GradientStartColor = Color.White;
            GradientStopColor = Color.LightGray;
        }

        [Category("Appearance")]
        public Color GradientStartColor { get; set; }

        [Category("Appearance")]
        public Color GradientStopColor { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // A gradient brush cannot be made on a rectangle of zero width or height, so nothing
            // is painted then; base painting is never called, so the gradient replaces the normal
            // background.
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
                return;
            using (var brush = new LinearGradientBrush(ClientRectangle, GradientStartColor, GradientStopColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }
}
