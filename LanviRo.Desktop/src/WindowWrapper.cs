using System;
using System.Windows.Forms;

namespace LanviRo.Desktop
{
    /// <summary>
    /// Hands a WPF window's handle to forms code as the owner window of its dialogs.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private readonly IntPtr handle;

        public WindowWrapper(IntPtr handle)
        {
            this.handle = handle;
        }

        public IntPtr Handle
        {
            get { return handle; }
        }
    }
}
