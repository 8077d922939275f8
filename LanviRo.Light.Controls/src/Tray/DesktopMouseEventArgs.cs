using System;
using System.Windows;

namespace LanviRo.Light.Controls
{
    public class DesktopMouseEventArgs : EventArgs
    {
        public DesktopMouseEventArgs(Point screenPoint)
        {
            ScreenPoint = screenPoint;
        }

        /// <summary>
        /// Where the click landed, in device pixels.
        /// </summary>
        public Point ScreenPoint { get; private set; }
    }
}
