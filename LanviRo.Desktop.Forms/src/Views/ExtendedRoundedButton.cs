using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// An ExtendedButton cut to a rounded rectangle whose corners have Radius pixels, so a round
    /// button neither draws nor takes clicks outside its shape. A Radius of 0 leaves the button
    /// square. It lives beside the desktop views, in the namespace of the other extended controls.
    /// </summary>
    public class ExtendedRoundedButton : ExtendedButton
    {
        private int radius;

        public int Radius
        {
            get { return radius; }
            set
            {
                radius = value;
                UpdateRegion();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateRegion();
        }

        private void UpdateRegion()
        {
            Region old = Region;
            if (radius <= 0 || Width <= 0 || Height <= 0)
            {
                Region = null;
            }
            else
            {
                using (GraphicsPath path = ExtendedGraphics.CreateRoundRectanglePath(new Rectangle(0, 0, Width, Height), radius, 0, Corners.AllCorners))
                {
                    Region = new Region(path);
                }
            }
            if (old != null)
                old.Dispose();
        }
    }
}
