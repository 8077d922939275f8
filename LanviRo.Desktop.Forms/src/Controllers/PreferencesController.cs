/*
 * Runs the preferences dialog. It copies stored preferences into the view and keeps a per-folder
 * restore-default link in step with what the user types. On save it validates the chosen folders
 * and hands the edited values to a SavePreferencesCommand that runs on the thread pool. The
 * subscription and UPnP pages are run by child controllers: this controller starts them when the
 * dialog opens, stops them when it closes, and includes them in validation and saving. Events are
 * wired once per instance, so the same controller can show the dialog again without duplicate
 * handlers.
 */
using System;
using System.Threading;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using System.Windows.Forms;
using System.IO;
using Solbenex.Components.Common;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Themes;
using Solbenex.Repository;
using LanviRo.Model.Implementation;
using LanviRo.Desktop.Forms.Properties;

// ReSharper disable CheckNamespace

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// Owns one PreferencesView for its whole lifetime; Dispose closes it and drops the reference.
    /// </summary>
    public class PreferencesController : Solbenex.Components.Common.DisposableBase, IController
    {
        /// <summary>
        /// Not readonly because Dispose sets it to null after closing the view.
        /// </summary>
        private PreferencesView preferencesView;
        private readonly IUserModel userModel;
        private readonly IMainFormView mainFormView;
        private readonly IUserPreferencesModel userPreferencesModel;
        private readonly IWindowsRegistryUserPreferencesModel registryUserPreferencesModel;
        private SubscriptionPreferencesController subscriptionPrefController;
        /// <summary>
        /// Stays null until the dialog is started with the UPnP page showing; ValidateData counts a
        /// null controller as valid.
        /// </summary>
        private UPnPPreferencesController upnpController;
        /// <summary>
        /// Set by RegisterEvents so repeated StartFromPage calls do not attach each handler twice
        /// and make it fire twice.
        /// </summary>
        private bool eventRegistered;

        /// <summary>
        /// Captured once at construction; typed paths are compared against these, and the info
        /// labels restore them.
        /// </summary>
        private readonly string picturesDefaultPath;
        private readonly string videosDefaultPath;
        private readonly string musicDefaultPath;

        #region ctor
        [Inject]
        public PreferencesController(IUserModel userModel, IMainFormView mainFormView, IWindowsRegistryUserPreferencesModel registryUserPreferencesModel)
        {
            preferencesView = new PreferencesView();
            this.userModel = userModel;
            this.mainFormView = mainFormView;
            // This model comes from the shared DtModel instance, while start-on-connect lives
            // separately in the injected registry model.
            userPreferencesModel = DtModel.Instance.UserPreferences;
            this.registryUserPreferencesModel = registryUserPreferencesModel;

            // Built here rather than in StartFromPage, so RegisterEvents can hook its events and
            // Loaded can read its paths.
            subscriptionPrefController = new SubscriptionPreferencesController(preferencesView.SubscriptionPrefView);
            
            picturesDefaultPath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            videosDefaultPath = SafeNativeMethods.GetOrMakeVideoFolderPath();
            musicDefaultPath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        }
        #endregion

        #region public methods
        public void Start(bool addUpnp)
        {
            // The page shows when the caller asks for it or when sharing is already on; the
            // parameterless Start keeps whatever value was set before.
            preferencesView.ShowingUPnP = addUpnp || userPreferencesModel.ShareOverUpnp;
            Start();
        }
        
        public void Start()
        {
            StartFromPage(PreferencesPage.Library);
        }

        public void StartFromPage(PreferencesPage preferencesPage)
        {
            RegisterEvents();
            
            preferencesView.VideosPath = userPreferencesModel.GetDefaultPathFor(MediaType.Video);
            preferencesView.PicturesPath = userPreferencesModel.GetDefaultPathFor(MediaType.Picture);
            preferencesView.MusicPath = userPreferencesModel.GetDefaultPathFor(MediaType.Music);
            
            // The model stores negative "Dont" flags, so these checkboxes show the inverse; the
            // save handler inverts them back.
            preferencesView.ScanITunesChecked = !userPreferencesModel.DontScanITunes;
            preferencesView.RefreshITunesPlaylistsChecked = userPreferencesModel.RefreshITunesPlaylists;
            preferencesView.ScanWmpChecked = !userPreferencesModel.DontScanWmp;
            preferencesView.RefreshWMPPlaylistsChecked = userPreferencesModel.RefreshWmpPlaylists;
            preferencesView.HideSyncAlerts = userPreferencesModel.HideSyncAlerts;
            preferencesView.StartOnConnectChecked = registryUserPreferencesModel.StartOnDeviceConnect;
            preferencesView.SyncOnStartChecked = !userPreferencesModel.DontSyncOnAppStart;
            preferencesView.ShowAdvancedSyncOptions = userPreferencesModel.ShowAdvanceSyncOptions;
            preferencesView.ShowTopNewReleases = userPreferencesModel.ShowTopNewReleases;

            subscriptionPrefController.Start();

            // A new UPnP controller is made each time the dialog opens with that page, replacing
            // any earlier one.
            if (preferencesView.ShowingUPnP)
            {
                upnpController = new UPnPPreferencesController(preferencesView.UpnpPrefView);
                upnpController.Start();
            }

            preferencesView.Show(preferencesPage);
        }

        public void Stop()
        {
        }
        #endregion

        #region registering events

        private void RegisterEvents()
        {
            // Once true, later starts skip all subscriptions, including those on the subscription
            // controller.
            if (!eventRegistered)
            {
                preferencesView.Save += preferencesView_OnSaveClicked;
                preferencesView.Cancel += preferencesView_OnCancelClicked;
                preferencesView.Loaded += preferencesView_Loaded;
                preferencesView.Closing += preferencesView_Closing;
                preferencesView.PathKeyPressed += preferencesView_PathKeyPressed;
                preferencesView.PicturesPathTextChanged += preferencesView_PicturesPathTextChanged;
                preferencesView.PicturesInfoLabelClicked += preferencesView_PicturesInfoLabelClicked;
                preferencesView.VideosPathTextChanged += preferencesView_VideosPathTextChanged;
                preferencesView.VideosInfoLabelClicked += preferencesView_VideosInfoLabelClicked;
                preferencesView.MusicPathTextChanged += preferencesView_MusicPathTextChanged;
                preferencesView.MusicInfoLabelClicked += preferencesView_MusicInfoLabelClicked;
                subscriptionPrefController.SubscriptionPathTextChanged += subscriptionPrefController_SubscriptionPathTextChanged;
                subscriptionPrefController.RestorePath += subscriptionPrefController_RestorePath;
                // The subscription path box uses the same keypress filter as the library path
                // boxes.
                subscriptionPrefController.PathKeyPressed += preferencesView_PathKeyPressed;
                eventRegistered = true;
            }
        }

        private void preferencesView_Closing(object sender, EventArgs e)
        {
            subscriptionPrefController.Stop();
            
            // Guarded by the same flag that decided whether upnpController was created and
            // started.
            if (preferencesView.ShowingUPnP)
            {
                upnpController.Stop();
            }
        }

        #endregion

        #region view events
        private void preferencesView_OnCancelClicked(object sender, EventArgs e)
        {
            preferencesView.Close();
        }

        private void preferencesView_OnSaveClicked(object sender, EventArgs e)
        {
            // Returning here, before any model write, leaves the stored preferences untouched when
            // any path or the UPnP page is invalid.
            if (!ValidateData()) return;

            if (preferencesView.ShowingUPnP)
            {
                // UPnP settings are saved synchronously on this thread, before the library values
                // are copied and the command is queued.
                upnpController.Save();
            }

            // Folder paths go through SetLibrarySource rather than being assigned directly.
            userPreferencesModel.SetLibrarySource(MediaType.Video, preferencesView.VideosPath); 
            userPreferencesModel.SetLibrarySource(MediaType.Music, preferencesView.MusicPath); 
            userPreferencesModel.SetLibrarySource(MediaType.Picture, preferencesView.PicturesPath); 
            
            userPreferencesModel.DontScanITunes = !preferencesView.ScanITunesChecked;
            userPreferencesModel.RefreshITunesPlaylists = preferencesView.RefreshITunesPlaylistsChecked;
            
            userPreferencesModel.DontScanWmp = !preferencesView.ScanWmpChecked;           
            userPreferencesModel.RefreshWmpPlaylists = preferencesView.RefreshWMPPlaylistsChecked;
            
            userPreferencesModel.HideSyncAlerts = preferencesView.HideSyncAlerts;

            userPreferencesModel.DontSyncOnAppStart = !preferencesView.SyncOnStartChecked;
            userPreferencesModel.ShowAdvanceSyncOptions = preferencesView.ShowAdvancedSyncOptions;
            userPreferencesModel.ShowTopNewReleases = preferencesView.ShowTopNewReleases;

            // Start-on-connect is not written to a model here; the command receives it, both
            // models and the subscription controller to persist together.
            var savePrefsCommand = new SavePreferencesCommand(registryUserPreferencesModel, userPreferencesModel, subscriptionPrefController, preferencesView.StartOnConnectChecked);
            savePrefsCommand.Completed += OnSaveCompleted;
            savePrefsCommand.CommandError += OnCommandError;
            
            // The progress display stays up until OnSaveCompleted or OnCommandError runs for this
            // command.
            preferencesView.ShowSavingProgress();

            // Execute runs on a pool thread, so the dialog is not blocked while saving.
            ThreadPool.QueueUserWorkItem(x => savePrefsCommand.Execute());
        }

        private void OnCommandError(object sender, LanviRo.Infrastructure.ExceptionEventArgs e)
        {
            var cmd = (SavePreferencesCommand)sender;
            // Both handlers are detached so the finished command keeps no reference to this
            // controller.
            cmd.Completed -= OnSaveCompleted;
            cmd.CommandError -= OnCommandError;
            
            // The dialog stays open with the error shown, so the user can correct something and
            // save again.
            preferencesView.ShowSavingError(e.Exception.Message);           
        }

        private void OnSaveCompleted(object sender, EventArgs e)
        {
            var cmd = (SavePreferencesCommand)sender;
            cmd.Completed -= OnSaveCompleted;
            cmd.CommandError -= OnCommandError;
            
            preferencesView.HideSavingProgress();
            // The dialog closes only on success; closing raises Closing, which stops the child
            // controllers.
            preferencesView.Close();
        }

        #endregion

        #region subscription pref controller events

        void subscriptionPrefController_SubscriptionPathTextChanged(object sender, EventArgs e)
        {
            // The subscription default path comes from the subscription controller, not from a
            // field captured here.
            CheckRestoreDefaultLink(subscriptionPrefController.DefaultSubscriptionPath, subscriptionPrefController.SubscriptionPath, RootFolder.Subscriptions);
        }

        void subscriptionPrefController_RestorePath(object sender, EventArgs e)
        {
            // The restore request is handled by the subscription controller itself; only the
            // message for that folder is cleared here.
            subscriptionPrefController.RestoreDefaultDownloadPath();
            preferencesView.SetErrorMessage(String.Empty, RootFolder.Subscriptions);
        }
        #endregion

        #region preferences
        /// <summary>
        /// On load, all four folders are checked so each link matches the initial path values.
        /// </summary>
        private void preferencesView_Loaded(object sender, EventArgs e)
        {
            CheckRestoreDefaultLink(picturesDefaultPath, preferencesView.PicturesPath, RootFolder.Pictures);
            CheckRestoreDefaultLink(videosDefaultPath, preferencesView.VideosPath, RootFolder.Videos);
            CheckRestoreDefaultLink(musicDefaultPath, preferencesView.MusicPath, RootFolder.Music);
            CheckRestoreDefaultLink(subscriptionPrefController.DefaultSubscriptionPath, subscriptionPrefController.SubscriptionPath, RootFolder.Subscriptions);
        }
        private void preferencesView_PicturesPathTextChanged(object sender, EventArgs e)
        {
            CheckRestoreDefaultLink(picturesDefaultPath, preferencesView.PicturesPath, RootFolder.Pictures);
        }
        private void preferencesView_VideosPathTextChanged(object sender, EventArgs e)
        {
            CheckRestoreDefaultLink(videosDefaultPath, preferencesView.VideosPath, RootFolder.Videos);

        }
        private void preferencesView_MusicPathTextChanged(object sender, EventArgs eventArgs)
        {
            CheckRestoreDefaultLink(musicDefaultPath, preferencesView.MusicPath, RootFolder.Music);
        }
        /// <summary>
        /// Match is case-insensitive: with default "C:\Media\Music", typing "c:\media\music" clears
        /// the message, and any other text shows the restore link instead.
        /// </summary>
        private void CheckRestoreDefaultLink(string defaultPath, string currentPath, RootFolder rootFolder)
        {
            if (defaultPath.Equals(currentPath, StringComparison.OrdinalIgnoreCase))
                preferencesView.SetErrorMessage(String.Empty, rootFolder);
            else
                preferencesView.SetRestoreDefaultLink(rootFolder);
        }
        
        /// <summary>
        /// Restoring a default also clears any validation error shown for that folder.
        /// </summary>
        private void preferencesView_PicturesInfoLabelClicked(object sender, EventArgs e)
        {
            preferencesView.PicturesPath = picturesDefaultPath;
            preferencesView.SetErrorMessage(String.Empty, RootFolder.Pictures);
        }
        private void preferencesView_VideosInfoLabelClicked(object sender, EventArgs e)
        {
            preferencesView.VideosPath = videosDefaultPath;
            preferencesView.SetErrorMessage(String.Empty, RootFolder.Videos);
        }
        private void preferencesView_MusicInfoLabelClicked(object sender, EventArgs e)
        {
            preferencesView.MusicPath = musicDefaultPath;
            preferencesView.SetErrorMessage(String.Empty, RootFolder.Music);
        }
  
        bool ValidateData()
        {
            // The &= operator does not short-circuit, so all three library paths are validated and
            // each gets its own error message.
            var picValid = ValidatePath(preferencesView.PicturesPath, RootFolder.Pictures);
            picValid &= ValidatePath(preferencesView.VideosPath, RootFolder.Videos);
            picValid &= ValidatePath(preferencesView.MusicPath, RootFolder.Music);

            var subValid = true;
            // The subscription path is checked only while that page is shown; otherwise it counts
            // as valid.
            if (preferencesView.ShowingSubscriptions)
                subValid = ValidatePath(subscriptionPrefController.SubscriptionPath, RootFolder.Subscriptions);

            // Assumes the UPnP page reports its own validity through IsValid.
            var upnpValid = upnpController == null || upnpController.IsValid;

            //only move to the page that is invalid
            if ((preferencesView.CurrentTab == PreferencesPage.Library) && !picValid)
                preferencesView.SelectTab(PreferencesPage.Library);
            else if ((preferencesView.CurrentTab == PreferencesPage.Subscriptions) && !subValid)
                preferencesView.SelectTab(PreferencesPage.Subscriptions);
            else if ((preferencesView.CurrentTab == PreferencesPage.UpnpSharing) && !upnpValid)
                preferencesView.SelectTab(PreferencesPage.UpnpSharing);
            else
            {
                // Reached when the current tab has no error; selects the first invalid page in the
                // order Library, Subscriptions, UPnP. For example, on Subscriptions with a bad
                // pictures path, it moves to Library.
                if (!picValid)
                    preferencesView.SelectTab(PreferencesPage.Library);
                else if (!subValid)
                    preferencesView.SelectTab(PreferencesPage.Subscriptions);
                else if (!upnpValid)
                    preferencesView.SelectTab(PreferencesPage.UpnpSharing);
            }

            return picValid && subValid && upnpValid;
        }

        bool ValidatePath(string path, RootFolder rootFolder)
        {
            // Checks run from cheapest to most costly, and each failure records its own message
            // for that folder.
            if (String.IsNullOrEmpty(path))
            {
                preferencesView.SetErrorMessage(Resources.MissingFolderName, rootFolder);
                return false;
            }

            // Paths longer than 240 characters are rejected before any file-system call.
            if (path.Length > 240)
            {
                preferencesView.SetErrorMessage(Resources.FolderNameTooLong, rootFolder);
                return false;
            }

            try
            {
                // Relative paths are refused. An ArgumentException from malformed input gets the
                // same invalid-name message.
                var isPathRooted = Path.IsPathRooted(path);
                if (!isPathRooted)
                {
                    preferencesView.SetErrorMessage(Resources.InvalidFolderName, rootFolder);
                    return false;
                }
            }
            catch (ArgumentException)
            {
                preferencesView.SetErrorMessage(Resources.InvalidFolderName, rootFolder);
                return false;
            }

            // Validate path against disallowed drive types
            try {
                // If DriveInfo rejects the root with an ArgumentException, the drive-type check is
                // skipped and validation goes on.
                string root = Path.GetPathRoot(path);
                DriveInfo info = new DriveInfo(root);
                if (!MediaUtil.IsValidDriveType(info.DriveType)) {
                    preferencesView.SetErrorMessage(Resources.FolderNotAValidDriveType, rootFolder);
                    return false;
                }
            }
            catch (ArgumentException) {
            }

            // An existing folder passes without any prompt.
            if (Directory.Exists(path))
            {
                return true;
            }

            // Asks the user, in a modal box, whether to create the missing folder.
            var result = MessageBox.Show(String.Format(Resources.CreateFolderConfirmation, path), ThemeManager.Instance.GetString("lanviRoCaption"),
                                         MessageBoxButtons.YesNo);

            if (result != DialogResult.Yes)
            {
                // Declining fails validation without setting a new message.
                return false;
            }

            var ok = false;
            // Creation happens during validation, so a folder can exist even if the save is later
            // abandoned.
            try {
                Directory.CreateDirectory(path);
                ok = true;
            }
            catch (UnauthorizedAccessException) {
                preferencesView.SetErrorMessage(Resources.NoPermissionToCreate, rootFolder);
            } 
            catch (PathTooLongException) {
                preferencesView.SetErrorMessage(
                    Resources.FolderNameTooLong, rootFolder);
            }
            catch (DirectoryNotFoundException) {
                preferencesView.SetErrorMessage(
                    Resources.InvalidFolderName, rootFolder);
            }
            catch (NotSupportedException) {
                preferencesView.SetErrorMessage(
                    Resources.InvalidFolderName, rootFolder);
            }
            catch (IOException) {
                // PathTooLongException and DirectoryNotFoundException derive from IOException, so
                // they must be caught above this clause to get their own messages.
                preferencesView.SetErrorMessage(
                    Resources.FolderIsReadOnly, rootFolder);
            }
            catch (Exception) {
                preferencesView.SetErrorMessage(
                    Resources.ErrorCreatingFolder, rootFolder);
            }
            return ok;
        }

        private void preferencesView_PathKeyPressed(object sender, KeyPressEventArgs e)
        {
            SuppressInvalidPathCharacters(e);
        }
        
        private void SuppressInvalidPathCharacters(KeyPressEventArgs e)
        {
            var keyChar = e.KeyChar;
            // Any key matching an invalid path character is marked handled so the text box drops
            // it; walking stops when the entry for backspace is reached, so backspace is never
            // suppressed.
            foreach (var invalidPathChar in Path.GetInvalidPathChars())
            {
                // user can press backspace
                if (invalidPathChar == '\b') break;

                if (keyChar != invalidPathChar) continue;

                e.Handled = true;
                break;
            }
        }
        #endregion

        /// <summary>
        /// The view is closed and set to null once, so a second Dispose call does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (preferencesView != null)
            {
                preferencesView.Close();
                preferencesView = null;
            }
        }
    }
}
