/*
 * Draws a soft drop shadow along the right and bottom edges of a transparent panel, using tiled
 * edge images and corner images. It repaints on every resize so the shadow follows the new size.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using LanviRo.Desktop.Controls.Properties;

namespace LanviRo.Desktop.Controls
{
    public class ShadowPanel : ExtendedPanel
    {
        private static readonly Image shadowDownRight = Resources.tshadowdownright;
        private static readonly Image shadowDownLeft = Resources.tshadowdownleft;
        private static readonly Image shadowDown = Resources.tshadowdown;
        private static readonly Image shadowRight = Resources.tshadowright;
        private static readonly Image shadowTopRight = Resources.tshadowtopright;

        private const int shadowSize = 5;
        private const int shadowMargin = 2;

        public ShadowPanel()
        {
            BackColor = Color.Transparent;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Graphics g = e.Graphics;

            // put images into brush
            TextureBrush DownLineBrush = new TextureBrush(shadowDown, WrapMode.Tile);
            TextureBrush RightLineBrush = new TextureBrush(shadowRight, WrapMode.Tile);

            // move brushes orign
            DownLineBrush.TranslateTransform(0, this.Height - shadowSize);
            RightLineBrush.TranslateTransform(this.Width - shadowSize, 0);

            // create rectangles for the bottom and right line
            Rectangle DownLineRect = new Rectangle(shadowSize + shadowMargin, this.Height - shadowSize, this.Width - (2 * shadowSize + shadowMargin), shadowSize);
            Rectangle rightLineRect = new Rectangle(Width - shadowSize, shadowSize + shadowMargin, shadowSize, Height - (2 * shadowSize + shadowMargin));

            g.FillRectangle(DownLineBrush, DownLineRect);
            g.FillRectangle(RightLineBrush, rightLineRect);

            // rounded corners
            g.DrawImage(shadowTopRight, new Rectangle(this.Width - shadowSize, shadowMargin, shadowSize, shadowSize));
            g.DrawImage(shadowDownRight, new Rectangle(Width - shadowSize, this.Height - shadowSize, shadowSize, shadowSize));
            g.DrawImage(shadowDownLeft, new Rectangle(2, this.Height - shadowSize, shadowSize, shadowSize));

            DownLineBrush.Dispose();
            RightLineBrush.Dispose();
        }

        protected override void OnResize(EventArgs e)
        {
            Invalidate();
            base.OnResize(e);
        }
    }
}
