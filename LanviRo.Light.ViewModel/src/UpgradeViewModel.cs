/*
 * Runs the application upgrade flow. A completed update check either fills Description and
 * ReleaseNotesUri, points the download command at the upgrader URL and shows the window, or shows
 * a "none available" balloon. Download events then drive Progress and IsDownloadInProgress, and
 * checks are suspended for as long as a download runs. On a successful download the installer is
 * started and the application exits; failures leave a message in Error. The owner must assign
 * ShowWindowCommand and ShowBalloonCommand before a check completes, because the handler calls
 * them directly.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;
using LanviRo.Light.Command;
using LanviRo.Light.ViewModel.Properties;
using Solbenex.Components.Common;

namespace LanviRo.Light.ViewModel
{
    public class UpgradeViewModel : DtViewModelBase
    {
        /// <summary>
        /// Title is fixed from resources here; every command event is wired at construction, so one
        /// instance follows both commands for its whole lifetime.
        /// </summary>
        public UpgradeViewModel(Dispatcher dispatcher) : base(dispatcher)
        {
            Title = Resources.UpgradeTitle;
            StartUpgradeCommand = new UpdateAppCommand(dispatcher);
            StartUpgradeCommand.UpdateReady += OnDownloadComplete;
            StartUpgradeCommand.DownloadStarted += OnDownloadStarted;
            StartUpgradeCommand.DownloadProgress += OnDownloadProgress;
            CheckUpgradeCommand = new CheckForUpdateCommand(dispatcher);
            CheckUpgradeCommand.CheckComplete += OnCheckForUpdateComplete;
        }

        void OnDownloadProgress(object sender, LanviRo.Light.Command.ProgressChangedEventArgs e)
        {
            // The Progress setter raises a notification only when the value actually changes.
            Progress = e.Progress;
        }

        public UpdateAppCommand StartUpgradeCommand { get; private set; }
        public CheckForUpdateCommand CheckUpgradeCommand { get; private set; }

        /// <summary>
        /// These are set from outside; this class only invokes ShowBalloonCommand and
        /// ShowWindowCommand and never calls CancelUpgradeCommand.
        /// </summary>
        public ICommand ShowBalloonCommand { get; set; }
        public ICommand CancelUpgradeCommand { get; set; }
        public ICommand ShowWindowCommand { get; set; }

        private bool isDownloadInProgress;
        public bool IsDownloadInProgress
        {
            get { return isDownloadInProgress; }
            set
            {
                // Returning early on an equal value avoids raising a change notification that
                // carries no change.
                if (isDownloadInProgress == value) return;
                isDownloadInProgress = value; 
                RaisePropertyChanged("IsDownloadInProgress");
            }
        }

        private int progress;
        public int Progress
        {
            get { return progress; }
            set
            {
                if (progress == value) return;
                progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Userfriendly label to say what version we are upgrading to
        /// </summary>
        public string Title { get; private set; }
        public string Description { get; private set; }
        public Uri ReleaseNotesUri { get; private set; }

        /// <summary>
        /// Cleared at the start of each completed check. Set when the installer cannot be started
        /// or cannot be found, or when a download fails with a real error code.
        /// </summary>
        public string Error { get; private set; }
        
        #region Methods

        void OnDownloadStarted(object sender, EventArgs e)
        {
            // Progress is reset before the in-progress flag is raised, so a freshly shown bar
            // starts at zero.
            Progress = 0;
            IsDownloadInProgress = true;
            // Suspending the check command stops a new update check from running while the
            // download is under way.
            CheckUpgradeCommand.Suspend = true;
        }

        void OnDownloadComplete(object sender, UpdateAppEventArgs e)
        {
            // Download state is cleared and checks are resumed before the outcome is examined, so
            // this happens on both success and failure.
            IsDownloadInProgress = false;
            Progress = 0;
            CheckUpgradeCommand.Suspend = false;

            if (e.Succeeded)
            {
                // The download can report success without the installer existing at
                // UpgraderFilePath; that case is logged and reported through Error instead.
                if (File.Exists(StartUpgradeCommand.UpgraderFilePath))
                {
                    try
                    {
                        Process.Start(StartUpgradeCommand.UpgraderFilePath);
                    } 
                    catch (Win32Exception ex)
                    {
                        // Failing to start the process returns before the exit below, so the
                        // application keeps running with Error set.
                        ErrorLog.Default.WriteError(ex, "Upgrade was interrupted");
                        Error = "Installer was interrupted";
                        return;
                    }
                    // now trigger a full exit with no window
                    new ExitCommand(false).Execute();
                }
                else
                {
                    ErrorLog.Default.WriteError("Unable to find installer at: " +  StartUpgradeCommand.UpgraderFilePath);
                    Error = Resources.UpgradeErrorInstallerNotFound;
                }


            }
            else
            {
                // A failure that carries NO_ERROR_CODE sets no message, and Error keeps the null
                // it was given by the last check.
                if (e.ErrorCode != UpdateAppCommand.NO_ERROR_CODE)
                {
                    Error = String.Format(CultureInfo.CurrentUICulture, Resources.UpgradeError, e.ErrorCode);    
                }
            }
        }

        void OnCheckForUpdateComplete(object sender, System.EventArgs e)
        {
            // Clearing here discards a message left over from an earlier attempt before the new
            // check result is handled.
            Error = null;
            // When there was no response or an error, neither the window nor the balloon is shown.
            if (!CheckUpgradeCommand.NoResponseOrError)
            {
                if (CheckUpgradeCommand.IsUpdateAvailable)
                {
                    Description = string.Format(CultureInfo.CurrentUICulture, Resources.UpgradeDescription, CheckUpgradeCommand.UpdateData.Version);
                    // The Uri constructor throws if ReleaseNotesURL is null or malformed, and the
                    // statements after it then do not run.
                    ReleaseNotesUri = new Uri(CheckUpgradeCommand.UpdateData.ReleaseNotesURL);
                    // configure the upgradeCommand with the correct url
                    StartUpgradeCommand.UpgraderUrl = CheckUpgradeCommand.UpdateData.UpgraderURL;
                    ShowWindowCommand.Execute(null);
                }
                else
                {
                    BalloonEventArgs args = new BalloonEventArgs(Resources.UpgradeNoneAvailable, Resources.UpgradeNoneAvailableMessage);
                    ShowBalloonCommand.Execute(args);
                }
            }
        }

        /// <summary>
        /// Cancellation is handed to the download command; this view model's state is updated only
        /// through that command's events.
        /// </summary>
        public void Cancel()
        {
            StartUpgradeCommand.Cancel();
        }
        #endregion
    }
}
