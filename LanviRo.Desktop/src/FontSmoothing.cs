using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace LanviRo.Desktop
{
    /// <summary>
    /// The system-wide font smoothing setting of Windows: whether screen fonts are smoothed, and
    /// how. Changes are saved to the user profile and announced to all windows.
    /// </summary>
    internal static class FontSmoothing
    {
        private const uint SPI_GETFONTSMOOTHING = 0x004A;
        private const uint SPI_SETFONTSMOOTHING = 0x004B;
        private const uint SPI_GETFONTSMOOTHINGTYPE = 0x200A;
        private const uint SPI_SETFONTSMOOTHINGTYPE = 0x200B;
        private const uint SPIF_UPDATEINIFILE = 0x01;
        private const uint SPIF_SENDCHANGE = 0x02;

        /// <summary>
        /// The values of the Windows FE_FONTSMOOTHING* constants.
        /// </summary>
        public enum SmoothingTypes
        {
            /// <summary>Grayscale anti-aliasing.</summary>
            StandardSmoothing = 1,
            /// <summary>ClearType sub-pixel smoothing.</summary>
            ExpensiveSmoothing = 2
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref int pvParam, uint fWinIni);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);

        public static bool Enabled
        {
            get
            {
                int enabled = 0;
                Check(SystemParametersInfo(SPI_GETFONTSMOOTHING, 0, ref enabled, 0));
                return enabled != 0;
            }
            set
            {
                Check(SystemParametersInfo(SPI_SETFONTSMOOTHING, value ? 1u : 0u, IntPtr.Zero,
                                           SPIF_UPDATEINIFILE | SPIF_SENDCHANGE));
            }
        }

        public static SmoothingTypes SmoothingType
        {
            get
            {
                int type = 0;
                Check(SystemParametersInfo(SPI_GETFONTSMOOTHINGTYPE, 0, ref type, 0));
                return (SmoothingTypes)type;
            }
            set
            {
                // The type is passed in place of the pointer argument.
                Check(SystemParametersInfo(SPI_SETFONTSMOOTHINGTYPE, 0, (IntPtr)(int)value,
                                           SPIF_UPDATEINIFILE | SPIF_SENDCHANGE));
            }
        }

        private static void Check(bool succeeded)
        {
            if (!succeeded)
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }
}
