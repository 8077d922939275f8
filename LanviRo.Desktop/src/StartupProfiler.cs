using System;
using System.Diagnostics;
using System.Globalization;
using Solbenex.Components.Common;

namespace LanviRo.Desktop
{
    /// <summary>
    /// Writes to the log how long after the process started each step of the startup was reached.
    /// </summary>
    internal static class StartupProfiler
    {
        private static DateTime processStartTime = DateTime.Now;

        /// <summary>
        /// Takes the process start time as the origin; until called, the time this class was first
        /// used stands in.
        /// </summary>
        public static void Init()
        {
            processStartTime = Process.GetCurrentProcess().StartTime;
        }

        public static void LogTimeSinceStartup(string step)
        {
            ErrorLog.Default.WriteMessage(string.Format(CultureInfo.InvariantCulture, "Startup: {0} after {1:0} ms",
                                                        step, (DateTime.Now - processStartTime).TotalMilliseconds));
        }
    }
}
