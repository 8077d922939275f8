using System;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using LanviRo.Light.Command;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;
using Solbenex.Repository;
using ModelSettings = LanviRo.Model.Implementation.Properties.Settings;

namespace LanviRo.Light.ViewModel
{
    /// <summary>
    /// The window shown before the program starts its work. On the first start it welcomes the
    /// user; when the library on disk holds playlists of an earlier version, it also asks where
    /// they go (iTunes, Windows Media Player, M3U files in a folder, or nowhere) and migrates
    /// them before the program is launched.
    /// </summary>
    public class OnBoardingViewModel : DtViewModelBase
    {
        public event EventHandler OnBoardingComplete = delegate { };
        public event EventHandler RequestShutdown = delegate { };
        public event EventHandler RequestCloseWindow = delegate { };

        private ExportTarget exportTarget;
        private string exportFolder;
        private bool isMigrating;

        public OnBoardingViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
            var userId = DtModel.Instance.User.Id;
            // The model counts this start as it is created, so the first start reads 1.
            IsWelcomeRequired = ModelSettings.Default.StartupCount <= 1;
            // Only the first start migrates, so playlists once migrated are not asked about again.
            MigrationLevel = IsWelcomeRequired ? UpgradeDbController.IsCorrinoMigrationRequired(userId) : MigrationLevel.None;

            ContinueCommand = new RelayCommand(Continue, () => !IsMigrating && (!IsMigrationRequired || IsExportTargetChosen));
            QuitCommand = new RelayCommand(() => RequestShutdown(this, EventArgs.Empty), () => !IsMigrating);
            MigrationGuideCommand = new NavigateUrlCommand(Resources.MigrationGuideUrl);
        }

        public bool IsWelcomeRequired { get; private set; }

        public MigrationLevel MigrationLevel { get; private set; }

        public bool IsMigrationRequired
        {
            get { return MigrationLevel != MigrationLevel.None; }
        }

        /// <summary>
        /// Where the playlists go; None until the user chooses.
        /// </summary>
        public ExportTarget ExportTarget
        {
            get { return exportTarget; }
            set
            {
                if (exportTarget == value) return;
                exportTarget = value;
                RaisePropertyChanged("ExportTarget");
                ContinueCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The folder M3U playlists are written to.
        /// </summary>
        public string ExportFolder
        {
            get { return exportFolder; }
            set
            {
                if (exportFolder == value) return;
                exportFolder = value;
                RaisePropertyChanged("ExportFolder");
                ContinueCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsMigrating
        {
            get { return isMigrating; }
            private set
            {
                if (isMigrating == value) return;
                isMigrating = value;
                RaisePropertyChanged("IsMigrating");
                ContinueCommand.RaiseCanExecuteChanged();
                QuitCommand.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand ContinueCommand { get; private set; }
        public RelayCommand QuitCommand { get; private set; }
        public ICommand MigrationGuideCommand { get; private set; }

        private bool IsExportTargetChosen
        {
            get
            {
                return ExportTarget != ExportTarget.None
                       && (ExportTarget != ExportTarget.M3U || !string.IsNullOrEmpty(ExportFolder));
            }
        }

        /// <summary>
        /// With only the welcome due the program is already running, so the window just closes.
        /// A migration runs off the dispatcher thread; the program is launched once it is done.
        /// </summary>
        private void Continue()
        {
            if (!IsMigrationRequired)
            {
                RequestCloseWindow(this, EventArgs.Empty);
                return;
            }

            IsMigrating = true;
            var target = ExportTarget;
            var folder = ExportFolder;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    DtModel.Instance.MediaLibrary.MigratePlaylists(target, folder);
                }
                catch (Exception e)
                {
                    ErrorLog.Default.WriteError(e, "Playlist migration failed");
                }
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    IsMigrating = false;
                    OnBoardingComplete(this, EventArgs.Empty);
                    RequestCloseWindow(this, EventArgs.Empty);
                }));
            });
        }
    }
}
