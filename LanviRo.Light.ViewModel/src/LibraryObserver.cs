/*
 * Watches the media library load and reports when it is ready. Start hooks the library's
 * loading-state event. When a load finishes, the observer checks the library flags for corruption
 * or an unknown store type, begins forwarding root-folder changes from user preferences to the
 * library, and raises LibraryReady through Post. Cleanup unhooks both events, and Start must run
 * before any of this can happen.
 */
using System;
using LanviRo.Light.Command;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Light.ViewModel
{
    public class LibraryObserver : DtViewModelBase  
    { 
        /// <summary>
        /// Initialized with an empty delegate, so raising the event needs no null check.
        /// </summary>
        public event EventHandler LibraryReady = delegate { };
        private IPersistentMediaLibraryModel libraryModel;
        private IUserPreferencesModel userPrefs;
        private BalloonCommand balloonErrorCommand;

        public LibraryObserver(System.Windows.Threading.Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public void Start(BalloonErrorCommand balloonCommand)
        {
            this.balloonErrorCommand = balloonCommand;
            libraryModel = DtModel.Instance.MediaLibrary;
            libraryModel.LoadingStateChange += OnLoadingStateChange;
            // The library may already be loaded before Start runs, so that load is handled right
            // away as if its LoadingDone change event had come now.
            if (libraryModel.LoadingState >= Solbenex.Repository.LoadingState.LoadingDone)
            {
                OnLoadingStateChange(libraryModel, new LoadingStateEventArgs(Solbenex.Repository.LoadingState.LoadingDone, null, 0));
            }
        }

        /// <summary>
        /// Unsubscribes and clears both references so the handlers stop running; the null checks
        /// let this run before Start or more than once.
        /// </summary>
        public override void Cleanup()
        {
            if (this.libraryModel != null)
            {
                this.libraryModel.LoadingStateChange -= OnLoadingStateChange;
                this.libraryModel = null;
            }

            if (this.userPrefs != null)
            {
                this.userPrefs.RootFolderChanged -= this.OnRootFolderChanged;
                this.userPrefs = null;
            }
            base.Cleanup();
        }

        private void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
        {
            if (e.LoadingState == Solbenex.Repository.LoadingState.LoadingDone)
            {
                VerifyLibraryStats();
                this.userPrefs = DtModel.Instance.UserPreferences;
                // Removed first, so a repeated load still forwards each root-folder change once.
                this.userPrefs.RootFolderChanged -= this.OnRootFolderChanged;
                this.userPrefs.RootFolderChanged += this.OnRootFolderChanged;
                this.Post(() => LibraryReady(this, EventArgs.Empty));
            }
        }

        private void OnRootFolderChanged(object sender, RootFolderChangedEventArgs e)
        {
            // Passes the picture, video and music change infos straight to the library model
            // captured in Start.
            this.libraryModel.ChangeRootDirectories(e.PicturesChangeInfo, e.VideosChangeInfo, e.MusicChangeInfo);
        }

        private void VerifyLibraryStats()
        {
            // Tests two flag bits: either one, alone or together, shows the load-error balloon,
            // while other flags are ignored.
            if ((this.libraryModel.LibraryStats & (Solbenex.Repository.LibraryStats.LOADED_BUT_CORRUPT | Solbenex.Repository.LibraryStats.UNKNOWN_STORE_TYPE)) > 0)
            {
                this.Post(() => this.balloonErrorCommand.Execute(Properties.Resources.LibraryLoadErrorMessage));
            }
        }
        
    }
}
