using System;
using System.Runtime.InteropServices;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// Settings of the Internet Explorer engine that the embedded browser pages use: the user
    /// agent string it sends, and whether it works online. Where the engine's libraries are not
    /// there (Mono on Linux) the calls do nothing.
    /// </summary>
    internal static class BrowserNativeMethods
    {
        private const int URLMON_OPTION_USERAGENT = 0x10000001;
        private const int INTERNET_OPTION_CONNECTED_STATE = 50;
        private const int INTERNET_STATE_CONNECTED = 0x00000001;
        private const int INTERNET_STATE_DISCONNECTED_BY_USER = 0x00000010;
        private const int ISO_FORCE_DISCONNECTED = 0x00000001;

        [StructLayout(LayoutKind.Sequential)]
        private struct INTERNET_CONNECTED_INFO
        {
            public int dwConnectedState;
            public int dwFlags;
        }

        /// <summary>
        /// Sets the user agent the browser control sends for the rest of the process.
        /// </summary>
        public static void ChangeUserAgent(string userAgent)
        {
            try
            {
                UrlMkSetSessionOption(URLMON_OPTION_USERAGENT, userAgent, userAgent.Length, 0);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        /// <summary>
        /// Puts the browser engine in offline mode (true) or back online (false).
        /// </summary>
        public static void SetIEConnectionMode(bool offline)
        {
            var info = new INTERNET_CONNECTED_INFO
                {
                    dwConnectedState = offline ? INTERNET_STATE_DISCONNECTED_BY_USER : INTERNET_STATE_CONNECTED,
                    dwFlags = offline ? ISO_FORCE_DISCONNECTED : 0
                };
            try
            {
                InternetSetOption(IntPtr.Zero, INTERNET_OPTION_CONNECTED_STATE, ref info, Marshal.SizeOf(info));
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        [DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
        private static extern int UrlMkSetSessionOption(int dwOption, string pBuffer, int dwBufferLength, int dwReserved);

        [DllImport("wininet.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref INTERNET_CONNECTED_INFO lpBuffer, int dwBufferLength);
    }
}
