using System.Windows;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// Where the tray icon is, in logical units. InFlyOut is set when the icon sits in the overflow area
    /// outside the taskbar.
    /// </summary>
    public class NotifyIconLayout
    {
        public NotifyIconLayout(Rect bounds, bool inFlyOut)
        {
            Bounds = bounds;
            InFlyOut = inFlyOut;
        }

        public Rect Bounds { get; private set; }

        public Point Center
        {
            get { return new Point(Bounds.Left + Bounds.Width / 2, Bounds.Top + Bounds.Height / 2); }
        }

        public bool InFlyOut { get; private set; }
    }
}
