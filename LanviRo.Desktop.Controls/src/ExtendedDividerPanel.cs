/*
 * Draws a two-line divider over the panel's own painting. Each line is one pixel thick, vertical
 * along the left edge when the panel is taller than wide and otherwise horizontal along the top.
 * Line1Color draws the first line and Line2Color the line one pixel further in.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    public class ExtendedDividerPanel : ExtendedPanel
    {
        public Color Line1Color { get; set; }
        public Color Line2Color { get; set; }
        public float Angle { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r;
            if (ClientRectangle.Height > ClientRectangle.Width)
            {
                r = new Rectangle(0, 0, 1, ClientRectangle.Height);
            }
            else
            {
                r = new Rectangle(0, 0, ClientRectangle.Width, 1);
            }

            // Both gradient ends use the same colour, so each line is solid; a 200×2 panel gets
            // line one at y 0 and line two at y 1.
            using (LinearGradientBrush upper = new LinearGradientBrush(r, Line1Color, Line1Color, Angle))
            {
                e.Graphics.FillRectangle(upper, r);
            }

            if (ClientRectangle.Height > ClientRectangle.Width)
            {
                r.X = 1;
            }
            else
            {
                r.Y = 1;
            }

            using (LinearGradientBrush lower = new LinearGradientBrush(r, Line2Color, Line2Color, Angle))
            {
                e.Graphics.FillRectangle(lower, r);
            }
        }
    }
}
