using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

using Ninject.Core.Parameters;
using Solbenex.Components.Common;

using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// Friends Selector controller
    /// </summary>
    public class FriendSelectorController : IController
    {
        #region Members

        /// <summary>
        /// Error codes read from a friend source after a list fetch; any value above NoErrorCode
        /// counts as a failure.
        /// </summary>
        private const byte UnableToConnectToRemoteServerErrorCode = 1;
        private const byte InvalidCredentialsErrorCode = 2;
        private const byte NoErrorCode = 0;
        private ISourceFriendsListCommand sourceFriendsListCommand;
        /// <summary>
        /// True while the view handlers are attached; it decides whether Start builds the source
        /// list or just shows the view again.
        /// </summary>
        private bool registerEvent;
        private string selectedFriendsList;

        /// <summary>
        /// Return the list of selected friends
        /// </summary>
        /// <returns>The selected friends</returns>
        public delegate string SelectedFriendsHandler();

        #endregion

        #region Events

        /// <summary>
        /// Raised when a friend is selected
        /// </summary>
        public event EventHandler<SourceFriendEventArgs> Selected;

        /// <summary>
        /// Raised when a friend is unselected
        /// </summary>
        public event EventHandler<SourceFriendEventArgs> Unselected;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or set SelectedFriends
        /// </summary>
        public SelectedFriendsHandler SelectedFriends { get; set; }

        /// <summary>
        /// Gets or sets the Location of Friends Selector
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// Gets or sets FriendSharing
        /// </summary>
        public bool FriendSharing { get; set; }

        /// <summary>
        /// Gets or sets FriendSelectorView
        /// </summary>
        public IFriendSelector FriendSelectorView { get; set; }

        #endregion

        #region Constructor and destructor

        /// <summary>
        /// Initializes a new instance of the FriendSelectorController class.
        /// </summary>
        [Ninject.Core.Inject]
        public FriendSelectorController()
        {
        }

        #endregion

        #region Public Methods

        #region Start stop methods

        /// <summary>
        /// Shows the friend selector with its friend sources
        /// </summary>
        public void Start()
        {
            // The first Start attaches handlers and builds the source list; later calls reshow the
            // view with a null list and the saved Location.
            if (!registerEvent)
            {
                this.RegisterEvents();
                this.FriendSources();
            }
            else
            {
                FriendSelectorView.Show(null, Location);
            }
        }

        private void FriendSources()
        {
            IList<IFriendSource> friendSources = new List<IFriendSource>();
            // The address books the model binds by the "FriendSource" context variable.
            foreach (string source in new[] { "Yahoo", "Hotmail", "Gmail" })
            {
                friendSources.Add(DTInject.Kernel.Get<IFriendSource>(With.Parameters.ContextVariable("FriendSource", source)));
            }

            bool addLogoEntry = true;
            for (int i = 0; i < friendSources.Count; i++)
            {
                // A source that is logged in, or an Outlook source, suppresses the logo entry.
                if (friendSources[i].LoggedIn)
                {
                    addLogoEntry = false;
                    break;
                }

                if (friendSources[i].Type == FriendSourceType.Outlook)
                {
                    addLogoEntry = false;
                    break;
                }
            }

            if (addLogoEntry)
            {
                // A null entry at index 0 stands for the logo item; selecting it shows the logo
                // panel in the source handler.
                friendSources.Insert(0, null);
            }

            FriendSelectorView.Show(friendSources, Location);
        }

        private void RegisterEvents()
        {
            this.FriendSelectorView.SourceSelected += this.friendSelectorView_OnSourceSelected;
            this.FriendSelectorView.Selected += this.friendSelectorView_OnSelected;
            this.FriendSelectorView.LogOn += this.friendSelectorView_OnLogOn;
            this.FriendSelectorView.LogOff += this.friendSelectorView_OnLogOff;
            this.FriendSelectorView.LogOnCancel += this.friendSelectorView_OnLoginCancel;
            this.FriendSelectorView.Unselected += this.friendSelectorView_OnUnselected;
            this.registerEvent = true;
        }
        
        /// <summary>
        /// Raise unselected event when friends are unselected
        /// </summary>
        /// <param name="sender">control passing the event</param>
        /// <param name="e">friend source</param>
        private void friendSelectorView_OnUnselected(object sender, SourceFriendEventArgs e)
        {
            if (this.Unselected != null)
            {
                this.Unselected(sender, new SourceFriendEventArgs(e.SourceFriend));
            }
        }

        /// <summary>
        /// Executes when cancel button is clicked
        /// </summary>
        /// <param name="sender">control passing the event</param>
        /// <param name="e">not used</param>
        private void friendSelectorView_OnLoginCancel(object sender, EventArgs e)
        {
            // Cancel while a fetch is running stops the fetch; with no fetch running it hides the
            // selector instead.
            if (this.sourceFriendsListCommand != null)
            {
                this.sourceFriendsListCommand.Cancel();
            }
            else
            {
                FriendSelectorView.Hide();
            }
        }

        /// <summary>
        /// Executes when Logoff button is clicked
        /// </summary>
        /// <param name="sender">control passing the event</param>
        /// <param name="e">friend source</param>
        private void friendSelectorView_OnLogOff(object sender, FriendSourceEventArgs e)
        {
            // The password is cleared but the user name kept, so the user can log in again with
            // only a password.
            FriendSelectorView.Password = string.Empty;
            FriendSelectorView.ShowHideEmailInfoPanel(false);
            FriendSelectorView.ShowHideLogOnControls(true);
            FriendSelectorView.UserName = e.FriendSource.UserId;
            FriendSelectorView.ShowHideLogOffButton(false);
            FriendSelectorView.Focus(FriendSelectorViewControl.UserName);
            e.FriendSource.LoggedIn = false;
            
        }

        /// <summary>
        /// Executes when Logon button is clicked
        /// </summary>
        /// <param name="sender">control passing the event</param>
        /// <param name="e">friend source</param>
        private void friendSelectorView_OnLogOn(object sender, FriendSourceEventArgs e)
        {
            FriendSelectorView.ShowLogOnMessage(string.Empty);
            // The user name is trimmed before validating and storing; the password is used exactly
            // as typed.
            string username = FriendSelectorView.UserName.Trim();
            string password = FriendSelectorView.Password;
            bool valid = this.Validate(username, password);
            if (valid)
            {
                if (e.FriendSource.LoggedIn)
                {
                    ////if user decides to change the username and password, then friends list for that user
                    ////has to be fetched fresh
                    if (!e.FriendSource.Password.Equals(password) 
                        || !e.FriendSource.UserId.Equals(username, StringComparison.CurrentCultureIgnoreCase))
                    {
                        e.FriendSource.LoggedIn = false;
                    }
                }

                e.FriendSource.UserId = username;
                e.FriendSource.Password = password;
                ExecuteListCommand(e.FriendSource);
            }
        }
        
        /// <summary>
        /// Checks the user name first and stops at the first failure, showing its message and
        /// focusing the field that failed.
        /// </summary>
        private bool Validate(string username, string password)
        {
            bool status = true;
            string errorMessage;
            if (!CommonDesktopFunctions.ValidEmail(username, out errorMessage))
            {
                FriendSelectorView.ShowLogOnMessage(errorMessage);
                FriendSelectorView.Focus(FriendSelectorViewControl.UserName);
                status = false;
            }
            else if (!CommonDesktopFunctions.ValidPassword(password, false, out errorMessage))
            {
                FriendSelectorView.ShowLogOnMessage(errorMessage);
                FriendSelectorView.Focus(FriendSelectorViewControl.Password);
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Raises friends selected events when one or more friends are selected
        /// </summary>
        /// <param name="sender">control passing the event</param>
        /// <param name="e">friend source</param>
        private void friendSelectorView_OnSelected(object sender, SourceFriendEventArgs e)
        {
            if (this.Selected != null)
            {
                this.Selected(sender, new SourceFriendEventArgs(e.SourceFriend));
            }
        }

        /// <summary>
        /// Executes when any of the source are clicked. Shows login controls if required, create list command  
        /// if required otherwise show friends
        /// </summary>
        /// <param name="sender">control passing the event</param>
        /// <param name="e">friend source</param>
        private void friendSelectorView_OnSourceSelected(object sender, FriendSourceEventArgs e)
        {
            FriendSelectorView.HideControls();
            // A null source is the logo entry added by FriendSources.
            if (e.FriendSource == null)
            {
                FriendSelectorView.ShowHideLogoPanel(true);
                return;
            }

            FriendSelectorView.ShowHideLogoPanel(false);
            FriendSelectorView.HideProgress();
            // Only one fetch runs at a time; a running one is canceled and its handlers detached
            // before another source is handled.
            if (this.sourceFriendsListCommand != null)
            {
                this.sourceFriendsListCommand.Cancel();
                this.ResetListCommand();
            }

            // A webmail source that is not logged in needs credentials first; every other source
            // fetches at once.
            if (e.FriendSource.Type == FriendSourceType.WebMail && !e.FriendSource.LoggedIn)
            {
                this.FriendSelectorView.ShowHideLogOnControls(true);
                this.FriendSelectorView.Focus(FriendSelectorViewControl.UserName);
                this.FriendSelectorView.EnableDisableLogOnButton(true);
            }
            else
            {
                ExecuteListCommand(e.FriendSource);
            }
        }

        /// <summary>
        /// Uses command to fetch friends list
        /// </summary>
        /// <param name="friendSource">friend source to fetch friends list</param>
        private void ExecuteListCommand(IFriendSource friendSource)
        {
            FriendSelectorView.ShowProgress();
            if (friendSource.Type == FriendSourceType.WebMail)
            {
                // The log-on button stays disabled while a webmail fetch runs; the completed and
                // canceled handlers enable it again.
                FriendSelectorView.EnableDisableLogOnButton(false);
            }

            // A new command comes from the kernel for every fetch; ResetListCommand detaches its
            // handlers and drops it.
            this.sourceFriendsListCommand = DTInject.Kernel.Get<ISourceFriendsListCommand>();
            this.sourceFriendsListCommand.Canceled += this.OnSourceFriendsListCanceled;
            this.sourceFriendsListCommand.Completed += this.OnSourceFriendsListCompleted;
            this.sourceFriendsListCommand.FriendSource = friendSource;
            // The fetch runs on a thread-pool thread so the UI stays responsive; Completed and
            // Canceled may therefore be raised off the UI thread.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                this.sourceFriendsListCommand.Execute();
            });
        }
        
        #endregion

        #region On Source Friends List commands

        /// <summary>
        /// Executes when Source Friend list command is completed
        /// </summary>
        /// <param name="sender">control passing the event</param>
        /// <param name="e">not used</param>
        private void OnSourceFriendsListCompleted(object sender, EventArgs e)
        {
            FriendSelectorView.HideProgress();
            FriendSelectorView.ShowHideEmailInfoPanel(false);
            // The command field is read here, before ResetListCommand below clears it.
            if (this.sourceFriendsListCommand.FriendSource.Type == FriendSourceType.WebMail)
            {
                FriendSelectorView.EnableDisableLogOnButton(true);
                this.AddWebmailContacts();
            }
            else if (this.sourceFriendsListCommand.FriendSource.Type == FriendSourceType.Outlook)
            {
                this.AddOutlookContacts();
            }

            this.ResetListCommand();
        }

        /// <summary>
        /// Adds contacts from Outlook
        /// </summary>
        private void AddOutlookContacts()
        {
            if (this.sourceFriendsListCommand.SourceFriends.Count == 0)
            {
                FriendSelectorView.ShowMessage(Resources.NoOutlookContactsAvailable);
            }
            else
            {
                this.GetSelectedFriends();
                FriendSelectorView.AddRange(this.sourceFriendsListCommand.SourceFriends, this.selectedFriendsList);
            }
        }

        /// <summary>
        /// Adds WebMail contacts
        /// </summary>
        private void AddWebmailContacts()
        {
            // On a failed fetch the source is left logged out and only the error is shown.
            if (this.sourceFriendsListCommand.FriendSource.ErrorCode > NoErrorCode)
            {
                this.ShowErrorMessage();
                return;
            }

            FriendSelectorView.ShowHideLogOffButton(true);
            // A webmail source counts as logged in only after a fetch with no error code.
            this.sourceFriendsListCommand.FriendSource.LoggedIn = true;
            FriendSelectorView.ShowHideEmailInfoPanel(true);
            if (this.sourceFriendsListCommand.SourceFriends.Count == 0)
            {
                ShowNoContactsMessages();
            }
            else
            {
                // The selected friends are read from the owner so that AddRange can mark friends
                // already chosen.
                this.GetSelectedFriends();
                FriendSelectorView.AddRange(this.sourceFriendsListCommand.SourceFriends, this.selectedFriendsList);
            }
        }

        private void ResetListCommand()
        {
            this.sourceFriendsListCommand.Canceled -= this.OnSourceFriendsListCanceled;
            this.sourceFriendsListCommand.Completed -= this.OnSourceFriendsListCompleted;
            this.sourceFriendsListCommand = null;
        }

        /// <summary>
        /// Displays a no contacts message for the webmail source when the retrieved friend list is empty
        /// </summary>
        private void ShowNoContactsMessages()
        {
            // A caption matching none of the known webmail names shows an empty message.
            string noContacts = string.Empty;
            if (this.sourceFriendsListCommand.FriendSource.Caption == Resources.Gmail)
            {
                noContacts = Resources.NoGmailContactsAvailable;
            }
            else if (this.sourceFriendsListCommand.FriendSource.Caption == Resources.WindowsLive)
            {
                noContacts = Resources.NoHotmailContactsAvailable;
            }
            else if (this.sourceFriendsListCommand.FriendSource.Caption == Resources.Yahoo)
            {
                noContacts = Resources.NoYahooContactsAvailable;
            }

            FriendSelectorView.ShowMessage(noContacts);
        }

        /// <summary>
        /// Displays appropriate error messages based on the errors encountered during webmail operations
        /// </summary>
        private void ShowErrorMessage()
        {
            // A shown error code is reset to NoErrorCode so it is not reported again on the next
            // fetch for this source; other codes are left as they are.
            if (this.sourceFriendsListCommand.FriendSource.ErrorCode == UnableToConnectToRemoteServerErrorCode)
            {
                FriendSelectorView.ShowLogOnMessage(Resources.UnableConnectToRemoteServer);
                FriendSelectorView.Focus(FriendSelectorViewControl.UserName);
                this.sourceFriendsListCommand.FriendSource.ErrorCode = NoErrorCode;
            }
            else if (this.sourceFriendsListCommand.FriendSource.ErrorCode == InvalidCredentialsErrorCode)
            {
                FriendSelectorView.ShowLogOnMessage(Resources.InvalidEmailPasswordAlert);
                FriendSelectorView.Focus(FriendSelectorViewControl.UserName);
                this.sourceFriendsListCommand.FriendSource.ErrorCode = NoErrorCode;
            }
        }

        /// <summary>
        /// Detaching here means a command that finishes after cancellation no longer reaches this
        /// controller.
        /// </summary>
        private void OnSourceFriendsListCanceled(object sender, EventArgs e)
        {
            FriendSelectorView.EnableDisableLogOnButton(true);
            FriendSelectorView.HideProgress();
            this.ResetListCommand();
        }

        private void GetSelectedFriends()
        {
            if (this.SelectedFriends != null)
            {
                this.selectedFriendsList = this.SelectedFriends();
            }
        }

        #endregion

        /// <summary>
        /// Closes the Friends Selector form
        /// </summary>
        public void CloseForm()
        {
            // Handlers are detached before closing so the view does not call back into this
            // controller after it is gone.
            this.UnRegisterEvents();
            FriendSelectorView.Close();
        }

        private void UnRegisterEvents()
        {
            this.FriendSelectorView.SourceSelected -= this.friendSelectorView_OnSourceSelected;
            this.FriendSelectorView.Selected -= this.friendSelectorView_OnSelected;
            this.FriendSelectorView.LogOn -= this.friendSelectorView_OnLogOn;
            this.FriendSelectorView.LogOff -= this.friendSelectorView_OnLogOff;
            this.FriendSelectorView.LogOnCancel -= this.friendSelectorView_OnLoginCancel;
            this.FriendSelectorView.Unselected -= this.friendSelectorView_OnUnselected;
            this.registerEvent = false;
        }

        /// <summary>
        /// Stops the process
        /// </summary>
        public void Stop()
        {
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Destroys the FriendSelectorController object
        /// </summary>
        ~FriendSelectorController()
        {
            // Runs on the finalizer thread and touches the view, which may already be finalized or
            // disposed.
            this.UnRegisterEvents();
        }

        #endregion
    }
}
