using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// A low-level mouse hook over the whole desktop that reports each button press as DesktopClick. The
    /// hook calls back on the thread that started it, through that thread's message loop.
    /// </summary>
    public class DesktopMouseHook
    {
        private IntPtr hook = IntPtr.Zero;
        // Kept in a field so the delegate handed to native code is not collected while the hook is set.
        private readonly NativeMethods.LowLevelMouseProc hookProc;

        public event EventHandler<DesktopMouseEventArgs> DesktopClick = delegate { };

        public DesktopMouseHook()
        {
            hookProc = OnMouseEvent;
        }

        public void Start()
        {
            if (hook != IntPtr.Zero)
            {
                return;
            }
            using (var module = Process.GetCurrentProcess().MainModule)
            {
                hook = NativeMethods.SetWindowsHookEx(NativeMethods.WH_MOUSE_LL, hookProc,
                    NativeMethods.GetModuleHandle(module.ModuleName), 0);
            }
        }

        public void Stop()
        {
            if (hook == IntPtr.Zero)
            {
                return;
            }
            NativeMethods.UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
        }

        private IntPtr OnMouseEvent(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                int message = wParam.ToInt32();
                if (message == NativeMethods.WM_LBUTTONDOWN || message == NativeMethods.WM_RBUTTONDOWN
                    || message == NativeMethods.WM_MBUTTONDOWN)
                {
                    var data = (NativeMethods.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MSLLHOOKSTRUCT));
                    DesktopClick(this, new DesktopMouseEventArgs(new Point(data.pt.X, data.pt.Y)));
                }
            }
            return NativeMethods.CallNextHookEx(hook, nCode, wParam, lParam);
        }
    }
}
