#region Using

using System;
using System.IO;

using Solbenex.Components.Common;
using Solbenex.Repository;

#endregion

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Utilility for migration of device settings and data from previous dtDesktop SyncEngine devices
    /// </summary>
    static internal class MigrationUtil
    {
        /// <summary>
        /// If the database and settings use dnap's tuid (device.VolumeId) for their filename then
        /// they will be renamed so that they use dtDesktop's device.Serial for their filenames.
        /// </summary>
        public static void MigrateDntpDeviceSettings(string deviceSerial, string deviceVolumeId)
        {
            string appDataPath = CommonFunctions.GetUserDesktopAppDataPath();

            // Update database file location and file
            string dbFile = Utilities.GetDatabaseFilename(deviceSerial, ".sync.sqlite3");
            string dbFullPath = Path.Combine(appDataPath, dbFile);

            string dbFileTune = Path.ChangeExtension(deviceVolumeId, ".sync.sqlite3");
            string dbFullPathTune = Path.Combine(appDataPath, dbFileTune);

            // The name before the suffix is reused below to build the settings file names for this
            // serial.
            string deviceSerialDb = dbFile.Substring(0, dbFile.IndexOf(".sync.sqlite3"));
            string userPath = CommonFunctions.LocalDataFolderPath(DtModel.Instance.User.Id);

            // Moves only when names differ, the old database exists and the new one does not, so
            // an existing serial database is never overwritten.
            if (dbFile != dbFileTune && File.Exists(dbFullPathTune) && !File.Exists(dbFullPath))
            {
                // Move existing file to new file name
                try
                {
                    // A failed move is logged and the settings moves below still run.
                    File.Move(dbFullPathTune, dbFullPath);
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "Failed to migrate device sync database to: " + dbFullPath);
                }

                // Update sync settings location and file
                string syncSettingsFile = Path.ChangeExtension(deviceSerialDb, "sync.settings");
                string syncSettingsFullPath = Path.Combine(userPath, syncSettingsFile);

                string syncSettingsFileTune = Path.ChangeExtension(deviceVolumeId, "sync.settings");
                string syncSettingsFullPathTune = Path.Combine(userPath, syncSettingsFileTune);

                if (File.Exists(syncSettingsFullPathTune))
                {
                    try
                    {
                        // Move existing file to new file name
                        File.Move(syncSettingsFullPathTune, syncSettingsFullPath);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "Failed to migrate device sync settings to: " + syncSettingsFullPath);
                    }
                }

                // Update device settings location and file
                string settingFile = Path.ChangeExtension(deviceSerialDb, "settings.xml");
                string settingFullPath = Path.Combine(appDataPath, settingFile);

                string settingFileTune = Path.ChangeExtension(deviceVolumeId, "settings.xml");
                string settingFullPathTune = Path.Combine(appDataPath, settingFileTune);

                if (File.Exists(settingFullPathTune))
                {
                    try
                    {
                        // Move existing file to new file name
                        File.Move(settingFullPathTune, settingFullPath);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "Failed to migrate device settings to: " + settingFile);
                    }
                }
            }

            // Runs even when nothing was moved, so the serial counts as migrated and later calls
            // skip the checks.
            MigrationComplete(deviceSerial);
        }

        //---------------------------------------------------------------------------
        private static void MigrationComplete(string deviceSerial)
        {
            DtModel.Instance.UserPreferences.AddAirSyncSerial(deviceSerial);
        }

        //---------------------------------------------------------------------------
        public static bool IsMigrationComplete(string deviceSerial)
        {
            // A null or empty serial cannot be migrated, so it is treated as done.
            if (string.IsNullOrEmpty(deviceSerial))
                return true;

            return DtModel.Instance.UserPreferences.ContainsAirSyncSerial(deviceSerial);
        }
    }
}
