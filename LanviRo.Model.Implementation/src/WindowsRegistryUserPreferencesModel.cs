/*
 * Keeps a per-user Run registry entry that launches the device helper executable at logon. The
 * constructor reads the current state from the current user's hive, the StartOnDeviceConnect
 * setter marks the model dirty, and Save writes only when dirty, either setting the quoted helper
 * path or deleting the value.
 */
using System;
using System.IO;
using System.Globalization;

using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    public class WindowsRegistryUserPreferencesModel : IWindowsRegistryUserPreferencesModel
    {
        private const string regKeyName = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string dtRegValue = "lanviRo";
        private bool startOnDeviceConnect = false;
        private bool isDirty = false;

        public bool StartOnDeviceConnect
        {
            get { return startOnDeviceConnect; }
            set
            {
                startOnDeviceConnect = value;
                // Any assignment marks the model dirty, even one that repeats the current value,
                // so the next Save writes to the registry.
                isDirty = true;
            }
        }

        public WindowsRegistryUserPreferencesModel()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKeyName))
            {
                if(key != null)
                {
                    // Only the presence of the value is checked; its content is not compared with
                    // DTHelperPath.
                    if (key.GetValue(dtRegValue) != null)
                        startOnDeviceConnect = true;
                }
            }
        }

        public void Save()
        {
            // Without this check, Save would leave the registry untouched only when no assignment
            // has happened.
            if (isDirty)
            {
                // Update the Windows Registry that will start lanviRo on device attached
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regKeyName))
                {
                    if (startOnDeviceConnect)
                        key.SetValue(dtRegValue, DTHelperPath);
                    else
                        key.DeleteValue(dtRegValue, false);
                }
            }
        }

        public static string DTHelperPath
        {
            get
            {
                // Uses the directory of the running program, taken from the first command-line
                // argument, and quotes the full path so a path containing spaces stays one command
                // in the Run entry.
                return String.Format(CultureInfo.CurrentCulture, "\"{0}\"", Path.Combine(Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "lanviRo.DeviceHelper.exe"));
            }
        }
    }
}
