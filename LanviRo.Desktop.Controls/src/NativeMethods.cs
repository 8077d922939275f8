using System;
using System.Runtime.InteropServices;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The user32 window calls the skinned caption and label make to move and maximize their
    /// window.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(IntPtr hWnd, int flags);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, [MarshalAs(UnmanagedType.Bool)] bool repaint);
    }

    /// <summary>
    /// List view icon spacing, and the video folder as the model finds it.
    /// </summary>
    internal static class SafeNativeMethods
    {
        private const int LVM_FIRST = 0x1000;
        private const int LVM_SETICONSPACING = LVM_FIRST + 53;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sets the distance between the icons of a list view in the icon views. Only the Windows
        /// list view has this setting; elsewhere the list keeps its own spacing.
        /// </summary>
        public static void SetSpacing(int cy, int cx, IntPtr listViewHandle)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            SendMessage(listViewHandle, LVM_SETICONSPACING, IntPtr.Zero, (IntPtr)((cy << 16) | (cx & 0xFFFF)));
        }

        public static string GetOrMakeVideoFolderPath()
        {
            return LanviRo.Model.Implementation.SafeNativeMethods.GetOrMakeVideoFolderPath();
        }
    }
}
