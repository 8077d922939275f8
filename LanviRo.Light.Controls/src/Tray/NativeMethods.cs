/*
 * Declares the shell, user32 and kernel32 calls of the tray layer and the structures they
 * exchange. Each structure is laid out sequentially, so its fields match the native layout one for
 * one.
 */
using System;
using System.Runtime.InteropServices;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// Shell and user32 calls of the tray layer: the notification area icon, the taskbar position and the
    /// low-level mouse hook.
    /// </summary>
    internal static class NativeMethods
    {
        public const int NIM_ADD = 0x0;
        public const int NIM_MODIFY = 0x1;
        public const int NIM_DELETE = 0x2;

        /// <summary>
        /// These NIF flags are OR-ed into uFlags to name the NOTIFYICONDATA fields a call reads;
        /// NIF_MESSAGE | NIF_ICON | NIF_TIP gives 0x7.
        /// </summary>
        public const int NIF_MESSAGE = 0x1;
        public const int NIF_ICON = 0x2;
        public const int NIF_TIP = 0x4;
        public const int NIF_INFO = 0x10;

        public const int NIIF_INFO = 0x1;
        public const int NIIF_ERROR = 0x3;

        /// <summary>
        /// The shell reports a balloon being shown or clicked through the icon's callback message.
        /// </summary>
        public const int NIN_BALLOONSHOW = 0x402;
        public const int NIN_BALLOONUSERCLICK = 0x405;

        /// <summary>
        /// Private window messages are numbered from WM_APP, so a callback message built on it
        /// cannot collide with system messages.
        /// </summary>
        public const int WM_APP = 0x8000;
        public const int WM_MOUSEMOVE = 0x200;
        public const int WM_LBUTTONDOWN = 0x201;
        public const int WM_LBUTTONUP = 0x202;
        public const int WM_LBUTTONDBLCLK = 0x203;
        public const int WM_RBUTTONDOWN = 0x204;
        public const int WM_RBUTTONUP = 0x205;
        public const int WM_MBUTTONDOWN = 0x207;

        public const int WH_MOUSE_LL = 14;

        public const int ABM_GETTASKBARPOS = 0x5;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NOTIFYICONDATA
        {
            /// <summary>
            /// The caller must set cbSize to the marshaled size of the structure before
            /// Shell_NotifyIcon reads it.
            /// </summary>
            public int cbSize;
            public IntPtr hWnd;
            public int uID;
            public int uFlags;
            public int uCallbackMessage;
            public IntPtr hIcon;
            /// <summary>
            /// ByValTStr copies the string into a fixed inline buffer of SizeConst UTF-16
            /// characters, terminator included, so a tooltip longer than 127 characters is cut off.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szTip;
            public int dwState;
            public int dwStateMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szInfo;
            public int uTimeoutOrVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szInfoTitle;
            public int dwInfoFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NOTIFYICONIDENTIFIER
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uID;
            public Guid guidItem;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MSLLHOOKSTRUCT
        {
            /// <summary>
            /// pt is in screen device pixels, and DesktopMouseHook passes it on unchanged in
            /// DesktopMouseEventArgs.
            /// </summary>
            public POINT pt;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        public delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool Shell_NotifyIcon(int dwMessage, ref NOTIFYICONDATA lpData);

        /// <summary>
        /// Returns an HRESULT, where zero means the icon's rectangle was written to iconLocation.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int Shell_NotifyIconGetRect(ref NOTIFYICONIDENTIFIER identifier, out RECT iconLocation);

        /// <summary>
        /// With ABM_GETTASKBARPOS, the call fills the rc and uEdge fields of pData with the
        /// taskbar's bounds and screen edge.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        /// <summary>
        /// A thread id of 0 hooks every thread on the desktop, and WH_MOUSE_LL needs a module
        /// handle, which DesktopMouseHook gets from GetModuleHandle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        /// <summary>
        /// DesktopMouseHook returns this result, so other hooks and windows still receive the
        /// click.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}
