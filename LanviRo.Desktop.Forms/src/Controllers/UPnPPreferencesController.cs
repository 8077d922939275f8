/*
 * Connects the UPnP sharing preferences view to the user preference model: it fills the view from
 * the saved preferences, updates it as the library loads, and writes the view's values back on
 * Save. The constructor subscribes to library loading changes at once. Start and Stop attach and
 * detach the view's sharing and name-change handlers, so those handlers run only between the two
 * calls. IsValid reports an empty friendly name through the view's error message, and editing the
 * name clears that message again.
 */
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Controllers
{
    public class UPnPPreferencesController : IController
    {
        #region Private fields

        private readonly IUserPreferencesModel userPrefs;

        private readonly IPersistentMediaLibraryModel libraryModel;

        private readonly UPnPPreferencesView prefsView;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the UPnPPreferencesController class.
        /// </summary>
        /// <param name="upnpPrefsView">The view that shows the sharing preferences</param>
        public UPnPPreferencesController(UPnPPreferencesView upnpPrefsView)
        {
            this.userPrefs = DtModel.Instance.UserPreferences;
            this.libraryModel = DtModel.Instance.MediaLibrary;
            this.prefsView = upnpPrefsView;

            this.libraryModel.LoadingStateChange += OnLibraryModel_LoadingStateChange;

            // The first argument is true once the loading state is at or past Loading in the
            // enum's order.
            this.prefsView.UpdateDisplay(
                this.libraryModel.LoadingState >= Solbenex.Repository.LoadingState.Loading,
                this.userPrefs.ShareOverUpnp,
                this.userPrefs.FriendlyUpnpName);
        }

        #endregion

        #region Methods

        private void OnLibraryModel_LoadingStateChange(object sender, LoadingStateEventArgs e)
        {
            // States earlier than Loading leave the display as it is.
            if (this.libraryModel.LoadingState >= Solbenex.Repository.LoadingState.Loading)
            {
                this.prefsView.UpdateDisplay(true, this.userPrefs.ShareOverUpnp, this.userPrefs.FriendlyUpnpName);
            }
        }

        /// <summary>
        /// When the sharing checkbox is changed, turns sharing on or off in the prefs view to simulate
        /// the sharing actually turning on and off.
        /// </summary>
        /// <param name="sender">Object that fired the event</param>
        /// <param name="e">Not used</param>
        private void OnUPnPSharingChanged(object sender, System.EventArgs e)
        {
            // Falls back to the saved name when the view's name box is empty, so clearing the box
            // and toggling sharing shows the stored name.
            string name = !string.IsNullOrEmpty(this.prefsView.FriendlyName) ? this.prefsView.FriendlyName : this.userPrefs.FriendlyUpnpName;
            this.prefsView.UpdateDisplay(this.prefsView.IsSharingOn, name);
        }

        private void OnLibraryNameChanged(object sender, System.EventArgs e)
        {
            this.prefsView.SetErrorMessage(null);
        }

        public void Start()
        {
            this.prefsView.UPnPSharingChanged += this.OnUPnPSharingChanged;
            this.prefsView.LibraryNameChanged += this.OnLibraryNameChanged;
        }

        public void Stop()
        {
            this.prefsView.UPnPSharingChanged -= this.OnUPnPSharingChanged;
            this.prefsView.LibraryNameChanged -= this.OnLibraryNameChanged;
        }

        /// <summary>
        /// Saves the changes to the Preferences object.
        /// </summary>
        public void Save()
        {
            // An empty name keeps the stored one, while the sharing flag is written either way.
            if (!string.IsNullOrEmpty(this.prefsView.FriendlyName))
            {
                this.userPrefs.FriendlyUpnpName = this.prefsView.FriendlyName;
            }

            this.userPrefs.ShareOverUpnp = this.prefsView.IsSharingOn;
        }

        public bool IsValid
        {
            // Reading this property also sets the view's error message when the name is empty.
            get
            {
                if (string.IsNullOrEmpty(this.prefsView.FriendlyName))
                {
                    this.prefsView.SetErrorMessage(Resources.LibraryNameCannotBeEmpty);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        #endregion
    }
}
