using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Stops a control from painting and laying out until disposed, then repaints it once, so a
    /// batch of changes shows as a single update. Use it in a using block on the UI thread.
    /// </summary>
    public sealed class SuspendRedraw : IDisposable
    {
        private const int WM_SETREDRAW = 0x000B;

        private readonly Control control;
        private bool disposed;

        public SuspendRedraw(Control control)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            this.control = control;
            control.SuspendLayout();
            SetRedraw(false);
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;

            SetRedraw(true);
            control.ResumeLayout();
            control.Invalidate(true);
        }

        /// <summary>
        /// WM_SETREDRAW needs the window handle; a control whose handle is not created yet does not
        /// paint anyway. Where user32 is not there (Mono on Linux), only layout is suspended.
        /// </summary>
        private void SetRedraw(bool redraw)
        {
            if (!control.IsHandleCreated)
                return;
            try
            {
                SendMessage(new HandleRef(control, control.Handle), WM_SETREDRAW, new IntPtr(redraw ? 1 : 0), IntPtr.Zero);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
