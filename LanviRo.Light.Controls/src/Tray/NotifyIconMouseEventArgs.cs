using System;
using System.Windows.Input;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// A mouse handler of the tray icon; returning true marks the mouse action as handled.
    /// </summary>
    public delegate bool NotifyIconMouseEventHandler(object sender, NotifyIconMouseEventArgs e);

    public class NotifyIconMouseEventArgs : EventArgs
    {
        public NotifyIconMouseEventArgs(MouseButton button)
        {
            Button = button;
        }

        public MouseButton Button { get; private set; }
    }
}
