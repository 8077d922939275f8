using System;
using System.Runtime.InteropServices;

namespace Standard
{
    /// <summary>
    /// Native window calls the windows share: the title-bar buttons, and a string handed from one process's
    /// window to another's (WM_COPYDATA).
    /// </summary>
    public static class WindowUtilities
    {
        public const int WM_COPYDATA = 0x004A;

        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Takes the maximize button off the window's title bar.
        /// </summary>
        public static void RemoveMaximizeButton(IntPtr hwnd)
        {
            int style = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, style & ~WS_MAXIMIZEBOX);
        }

        /// <summary>
        /// Sends the text to the window as WM_COPYDATA and waits until the window has handled it.
        /// </summary>
        public static void SendDataToWindow(IntPtr hwnd, string data)
        {
            IntPtr buffer = Marshal.StringToHGlobalUni(data);
            try
            {
                var copyData = new COPYDATASTRUCT
                {
                    dwData = IntPtr.Zero,
                    cbData = (data.Length + 1) * 2,
                    lpData = buffer
                };
                SendMessage(hwnd, WM_COPYDATA, IntPtr.Zero, ref copyData);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The text a WM_COPYDATA message sent by SendDataToWindow carries; lParam is the message's.
        /// </summary>
        public static string GetDataFromMessage(IntPtr lParam)
        {
            var copyData = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            if (copyData.lpData == IntPtr.Zero || copyData.cbData < 2)
            {
                return string.Empty;
            }
            return Marshal.PtrToStringUni(copyData.lpData, copyData.cbData / 2 - 1);
        }
    }
}
