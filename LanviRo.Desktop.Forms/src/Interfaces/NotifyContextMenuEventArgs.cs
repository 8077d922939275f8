using System;
using System.Windows.Forms;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// A click on the tray icon (which mouse button) or on one of its menu items (which key).
    /// </summary>
    public class NotifyContextMenuEventArgs : EventArgs
    {
        public NotifyContextMenuEventArgs(MouseButtons mouseButton, SystrayItem key)
        {
            MouseButton = mouseButton;
            Key = key;
        }

        public MouseButtons MouseButton { get; private set; }

        public SystrayItem Key { get; private set; }
    }
}
