using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LanviRo.Light.ViewModel {
    /// <summary>
    /// Component for filesystem related syscalls.
    /// </summary>
    public class SafeNativeMethods {
#region WIN32 Constants

        // Constants that we need in the function call
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0; // 'Large icon
        private const uint SHGFI_SMALLICON = 0x1; // 'Small icon
#endregion
#region Local variables 

        // StructurEs
        // ReSharper disable InconsistentNaming
        [StructLayout(LayoutKind.Sequential)]
        private struct SHFILEINFO {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;

            /// <summary>
            /// SizeConst 260 and 80 mirror the native struct's fixed character buffers.
            /// Marshal.SizeOf must give the size the shell expects, so keep them as they are.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };
        // ReSharper restore InconsistentNaming

        // API declarations
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        [DllImport("User32.dll", EntryPoint = "DestroyIcon")]
        private static extern int DestroyIcon(IntPtr hIcon);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

#endregion

        /// <summary>
        /// Gets the system icon by passihg a file (icon will be the same as shown in Explorer).
        /// </summary>
        /// <param name="sFilename">Name of the file.</param>
        /// <returns></returns>
        public static Icon GetSystemIcon(string sFilename) {
            // The shell expects backslash separators, so forward slashes are converted first. A
            // null name throws here.
            sFilename = sFilename.Replace('/', '\\');
            var shinfo = new SHFILEINFO();
            // The return value is not checked. Success is judged only by a non-zero hIcon.
            SHGetFileInfo(sFilename, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_SMALLICON);
            if (shinfo.hIcon != IntPtr.Zero) {
                // Icon.FromHandle does not take ownership of the handle. The clone is a separate
                // copy, so the native icon can be destroyed right after.
                var ico = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
                DestroyIcon(shinfo.hIcon);
                return ico;
            }
            // Callers get null when the shell hands back no icon.
            return null;
        }

        /// <summary>
        /// Deletes the bitmap object.
        /// </summary>
        /// <param name="handle">The hande bitmap object.</param>
        /// <returns></returns>
        public static bool DeleteBitmapObject(IntPtr handle) {
            // Releases a GDI handle the caller owns. Returns false if the handle is not valid.
            return DeleteObject(handle);
        }
    }
}
