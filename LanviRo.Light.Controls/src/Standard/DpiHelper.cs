/*
 * Converts device-pixel points and rectangles to logical units by dividing by a per-axis scale
 * that ReadScale derives from the screen DPI. The scale is read once, on the first conversion, and
 * every later call reuses it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Standard
{
    /// <summary>
    /// Converts between the screen's device pixels and WPF's logical units (1/96 inch) at the system DPI.
    /// </summary>
    public static class DpiHelper
    {
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        private static readonly Lazy<Vector> scale = new Lazy<Vector>(ReadScale);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public static Point DevicePixelsToLogical(Point devicePoint)
        {
            // At 144 DPI the scale is 1.5, so a device point (300, 150) becomes the logical point
            // (200, 100).
            return new Point(devicePoint.X / scale.Value.X, devicePoint.Y / scale.Value.Y);
        }

        public static Rect DeviceRectToLogical(Rect deviceRect)
        {
            Point topLeft = DevicePixelsToLogical(deviceRect.TopLeft);
            // Both corners go through the same scale, so the width and height shrink by it too.
            Point bottomRight = DevicePixelsToLogical(deviceRect.BottomRight);
            return new Rect(topLeft, bottomRight);
        }

        /// <summary>
        /// Device pixels per logical unit, from the screen's DPI (96 DPI gives 1).
        /// </summary>
        private static Vector ReadScale()
        {
            // A zero window handle gives the device context of the whole screen, which the finally
            // block releases even if a read throws.
            IntPtr hdc = GetDC(IntPtr.Zero);
            try
            {
                return new Vector(GetDeviceCaps(hdc, LOGPIXELSX) / 96.0, GetDeviceCaps(hdc, LOGPIXELSY) / 96.0);
            }
            finally
            {
                ReleaseDC(IntPtr.Zero, hdc);
            }
        }
    }
}
