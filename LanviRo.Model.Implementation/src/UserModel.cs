using System;
using System.IO;
using Solbenex.Components.Common;
using LanviRo.Infrastructure.Data;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Manages the per-user settings.
    /// </summary>
    internal class UserModel : IUserModel
    {
        #region Shutdown events
        
        /// <summary>
        /// The events start with empty handlers, so raising them needs no null check even with no
        /// subscribers.
        /// </summary>
        public event EventHandler Shutdown = delegate { };
        public event EventHandler PrepareForShutdown = delegate { };
        public event EventHandler DrmNotificationChanged = delegate { };

        #endregion

        #region Constructor

        /// <summary>
        /// Create a model object.
        /// </summary>
        public UserModel()
        {
            Init();
        }

        #endregion

        #region iUserModel Members
        
        public string Id
        {
            get { return userId; }
            private set
            {
                userId = value;
                // Every non-null assignment is written through to the settings immediately.
                if (userId != null) Save();
            }
        }

        public string LastNotice
        {
            get { return Settings.Default.LastNotice; }
            set
            {
                // Unchanged values return early, which avoids a settings write and, for the DRM
                // flag, a redundant change event.
                if (Settings.Default.LastNotice == value)
                    return;
                Settings.Default.LastNotice = value;
                Settings.Default.Save();
            }
        }

        public bool StopDrmNotifications
        {
            get { return Settings.Default.DrmNotification; }
            set
            {
                if (Settings.Default.DrmNotification == value)
                    return;
                Settings.Default.DrmNotification = value;
                Settings.Default.Save();
                DrmNotificationChanged(this, EventArgs.Empty);
            }
        }

        public int WindowHandleId
        {
            get { return Settings.Default.WindowHandleId; }
            set
            {
                if (Settings.Default.WindowHandleId == value)
                    return;
                Settings.Default.WindowHandleId = value;
                Settings.Default.Save();
            }
        }

        public void PrepareModelForShutdown()
        {
            ErrorLog.Default.WriteMessage("Preparing for shutdown...");
            PrepareForShutdown(this, EventArgs.Empty);
        }

        public void ShutdownModel()
        {
            ErrorLog.Default.WriteMessage("Shutdown model...");
            Shutdown(this, EventArgs.Empty);
        }

        public string PicturesRootPath { get; private set; }

        public string MusicRootPath { get; private set; }

        public string VideosRootPath { get; private set; }

        public string DownloadFoldername
        {
            get { return "Downloads"; }
        }

        /// <summary>
        /// Reads the root folders this user had in the retired local database; the paths stay
        /// unset when the user has no such database or no row in it.
        /// </summary>
        public void LoadMediaPaths()
        {
            ILocalDatabase database = LocalDatabase.Instance;
            if (!database.SetDBConnectionString(userId))
                return;

            MediaPath mediaPath = database.LoadMediaPath();
            if (mediaPath == null)
                return;

            PicturesRootPath = mediaPath.PhotoPath;
            MusicRootPath = mediaPath.AudioPath;
            VideosRootPath = mediaPath.VideoPath;
        }

        #endregion

        #region Private Methods & Members

        private string userId;

        private void Init()
        {
            if (string.IsNullOrEmpty(userId))
            {
                // We have a settings file - the guid must have come from there.
                // In case the settings are old, it might be blank.
                if (!string.IsNullOrEmpty(Settings.Default.LoggedInUserId))
                {
                    // A stored id is reused so the user keeps the same library folder across runs.
                    Id = Settings.Default.LoggedInUserId;
                }
                else
                {
                    // Find a guid from a directory that has catalog data files.
                    Id = FindExistingUserId();
                    if (string.IsNullOrEmpty(userId)) 
                    {
                        // We give up. No existing guid.
                        Id = Guid.NewGuid().ToString();
                    }
                }
            }
            ErrorLog.Default.WriteMessage("UserId initialized: " + userId);
        }

        /// <summary>
        /// This saves the user model data to the program storage.
        /// </summary>
        private void Save()
        {
            Settings.Default.LoggedInUserId = userId;
            Settings.Default.Save();
        }

        private static string FindExistingUserId()
        {
            string localDataDirPath = CommonFunctions.LocalDataFolderPath();

            // This should create the local data directory if it doesn't already exist.
            Directory.CreateDirectory(localDataDirPath);

            var localData = new DirectoryInfo(localDataDirPath);
            DirectoryInfo[] possibleMatches = localData.GetDirectories();

            // An empty data folder means there is no user to recover.
            if(possibleMatches.Length == 0) return null;
            DateTime recentTime = DateTime.MinValue;
            string returner = null;
            // We will choose the directory as the user ID that has the database most recently
            // modified in that directory.
            foreach(DirectoryInfo dir in possibleMatches)
            {
                // Only folders named as a non-empty GUID are considered, and only those that hold
                // the catalog database.
                if(ValidGuid(dir.Name))
                {
                    string catalogDataPath = Path.Combine(dir.FullName, "DTMediaLibrary.sqlite3");
                    if (File.Exists(catalogDataPath))
                    {
                        DateTime newTime = File.GetLastWriteTime(catalogDataPath);
                        // The folder whose database was written most recently wins; ties keep the
                        // first folder found.
                        if(newTime > recentTime)
                        {
                            returner = dir.Name;
                            recentTime = newTime;
                        }
                    }
                }
            }
            return returner;
        }

        private static bool ValidGuid(string guid)
        {
            try
            {
                var g = new Guid(guid);
                // An all-zero GUID is rejected as an id.
                return g != default(Guid);
            }
            catch(FormatException)
            {
                return false;
            }
            catch(ArgumentNullException)
            {
                return false;
            }
            catch(OverflowException)
            {
                return false;
            }
        }

        #endregion
    }
}
