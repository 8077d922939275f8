using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Solbenex.Components.Common;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Infrastructure.Themes;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using System.Windows.Forms;
using Properties = LanviRo.Desktop.Forms.Properties;


namespace LanviRo.Desktop.Controllers
{
	/// <summary>
	/// Controller for handeling the state and user dialogs for the Store.
	/// </summary>
	class StoreAuthController : DisposableBase, IController
	{
		/// <summary>
		/// The stored token lives in the user preferences singleton and is read back by Init.
		/// </summary>
		private readonly IUserPreferencesModel preferencesModel = DtModel.Instance.UserPreferences;

		public enum AuthenticationState
		{
			/// <summary>
			/// Default state. User either has never done music store authentication or has decided to
			/// log off.
			/// </summary>
			NotAuthenticated,
			/// <summary>
			/// User's link is waiting on Amazon Store confirmation.
			/// </summary>
			Waiting4Confirmation,
			/// <summary>
			/// User has completed the authentication process and thus have a talid token.
			/// </summary>
			Authenticated
		}

		/// <summary>
		/// ASIN from the URL the user has clicked on to start signup/signin. Can be NULL.
		/// </summary>
		public string Asin { get; private set; }
		/// <summary>
		/// Device ID for authorization. It's the MD5 of the device unique ID.
		/// </summary>
		public string Did { get; private set; }
		/// <summary>
		/// Indicator of what state this object is currently in.
		/// </summary>
		private AuthenticationState authState;

		/// <summary>
		/// Access to the app's main window.
		/// </summary>
		private readonly IMainFormView mainForm;
		/// <summary>
		/// Controller's view.
		/// </summary>
		private StoreAuthDialog storeAuthDialog;
		
		/// <summary>
		/// Command for obtanning the authentication link and launching the default browser w/ it.
		/// </summary>
		private OpenBrowserForStoreAuthCommand go2StoreAuthCommand;
		/// <summary>
		/// Command for polling the service to get a token aboth authentication/signup success or failure.
		/// </summary>
		private UserLinkPollCommand pollCommand;
		/// <summary>
		/// Auth link obtained from the service that will actually launch the Store's web site and do the
		/// signup/signin work.
		/// </summary>
		private string authLink;

		// Store service token actually requesting to issue service requests.
		private string serviceToken;

		/// <summary>
		/// An even fired off when authentication state changes.
		/// </summary>
		public event EventHandler AuthStateChanged = delegate { };
		/// <summary>
		/// Access to the AuthState property that will also invoke the AuthStateChanged event.
		/// </summary>
		public AuthenticationState AuthState
		{
			get { return authState; }
			private set
			{
				// Every assignment raises AuthStateChanged, even when the value is unchanged.
				authState = value;
				AuthStateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Event fired when we are done with the auth process.
		/// </summary>
		public event EventHandler AuthEnd = delegate { };

		/// <summary>
		/// Check if everything is OK w/ the service token and allow the caller to access.
		/// </summary>
		public bool IsAuthenticated { get { return authState == AuthenticationState.Authenticated; } }

		/// <summary>
		/// Access to the service token. Setting it (which would occur within this class) will also set the object's state
		/// so that IsAuthenticated could report a valid result.
		/// </summary>
		public string ServiceToken
		{
			get { return serviceToken; }
			private set
			{
				serviceToken = value;
				// A null or empty token means NotAuthenticated and any other value means
				// Authenticated. The token setter never yields Waiting4Confirmation.
				AuthState = string.IsNullOrEmpty(serviceToken) ? AuthenticationState.NotAuthenticated : AuthenticationState.Authenticated;
			}
		}

		public StoreAuthController()
		{
			// calculate MD5 hash value fo the device ID to be used as a Did for store authentication.
			string id = Hardware.GetUniqueID();
			// Did is the MD5 of the UTF-8 unique id written as uppercase hex, 16 bytes giving 32
			// characters. The same machine always gives the same Did.
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(id));
			Did = string.Empty;
			foreach (byte b in hash)
				Did += string.Format("{0:X2}", b);

			// get a reference to the app's main window.
			mainForm = DTInject.Kernel.Get<IMainFormView>();
			// Window activation is used to nudge polling while the user is confirming in the
			// browser.
			mainForm.WindowActivated += OnMainFormActivated;
		}

		/// <summary>
		/// Initialize service token from the registry.
		/// </summary>
		public void Init()
		{
			// Must run before Start for a saved token to count; until then the state stays
			// NotAuthenticated.
			ServiceToken = preferencesModel.AmazonToken;
		}

		/// <summary>
		/// Start auth process by showing the auth dialog.
		/// </summary>
		public void Start(string asin)
		{
			// Start works as a toggle: NotAuthenticated opens the dialog, Waiting4Confirmation
			// shows it again, and Authenticated signs out.
			if (authState == AuthenticationState.NotAuthenticated)
			{
				// if auth dialog is there then just show it (the way it will come up modeless).
				if (storeAuthDialog != null)
				{
					// An existing dialog is reused, and the asin passed in this call is not
					// stored.
					storeAuthDialog.ShowModeless();
					return;
				}

				// Save the ASIN (sometimes is NULL).
				Asin = asin;
				// Stop whatever we were doing before
				Stop();

				// show the auth dialog (modelesss)
				storeAuthDialog = new StoreAuthDialog();
				storeAuthDialog.Cancel += OnCancel;
				storeAuthDialog.Action += OnAction;
				storeAuthDialog.ShowModeless();
			}
			// if we are waiting on confirmation... Just show the dialog again.
			else if (AuthState == AuthenticationState.Waiting4Confirmation)
			{
				storeAuthDialog.Show();
			}
			// if we have auth'ed already - delete the token.
			else
			{
				// Clearing the token moves the state to NotAuthenticated, and the empty value is
				// then persisted.
				ServiceToken = string.Empty;
				PersistServiceToken();
				Stop();
			}
		}

		/// <summary>
		/// Overload for start w/o ASIN.
		/// </summary>
		public void Start()
		{
			Start(null);
		}

		/// <summary>
		/// Reseting internal state and canceling dialogs and commands that might be in progress at the time.
		/// </summary>
		public void Stop()
		{
			// if a dialog is around - cancel it and delete.
			if (storeAuthDialog != null)
			{
				storeAuthDialog.Cancel -= OnCancel;
				storeAuthDialog.Action -= OnAction;
				storeAuthDialog.Close();
				storeAuthDialog = null;
			}
			// if we are polling - cancel it.
			if (pollCommand != null)
			{
				// Stopped is unhooked before stopping, so stopping here does not run
				// OnPollingStopped.
				pollCommand.Stopped -= OnPollingStopped;
				if (pollCommand.Status != RepeatableCommandStatus.Stopped)
					pollCommand.StopCommand();
				pollCommand = null;
			}
			// if we are attempting to obtain an auth link - cancel it.
			if (go2StoreAuthCommand != null)
			{
				// Handlers are removed before Cancel, so a cancelled command reports nothing back.
				go2StoreAuthCommand.Completed -= OnGo2AuthCompleted;
				go2StoreAuthCommand.CommandError -= OnGo2StoreAuthError;
				if (go2StoreAuthCommand.Status == ExecutionStatus.Executing)
					go2StoreAuthCommand.Cancel();
				go2StoreAuthCommand = null;
			}
			// cancel the link.
			authLink = null;
			// clear internal state while skipping authenticated state data (can't stop there).
			if (AuthState == AuthenticationState.Waiting4Confirmation)
				AuthState = AuthenticationState.NotAuthenticated;
		}

		/// <summary>
		/// Callet when there was a problem fetching the service auth link.
		/// The dialog is reset for a retry.
		/// </summary>
		private void OnGo2StoreAuthError(object sender, ExceptionEventArgs e)
		{
			// The state is left as it was, so the next action starts a new link request.
			storeAuthDialog.HideProgressWheel();
			storeAuthDialog.ActionCaption = Properties.Resources.MusicStoreAuthErrorActionCaption;
			storeAuthDialog.DialogTitle = Properties.Resources.MusicStoreAuthErrorTitle;
			storeAuthDialog.DialogMessage = Properties.Resources.MusicStoreAuthErrorMessage;
			storeAuthDialog.HasLinkField = false;
			storeAuthDialog.ShowSaveTokenCheckbox = false;
			storeAuthDialog.HasCancel = true;
			storeAuthDialog.BringToFront();
			go2StoreAuthCommand.Completed -= OnGo2AuthCompleted;
			go2StoreAuthCommand.CommandError -= OnGo2StoreAuthError;
			go2StoreAuthCommand = null;
		}

		/// <summary>
		/// Callde when auth link is acquired from the service.
		/// Launch the browser or ask the user to tpst the link.
		/// Upon success - start polling the service on the next step of auth.
		/// </summary>
		private void OnGo2AuthCompleted(object sender, EventArgs e)
		{
			storeAuthDialog.HideProgressWheel();
			storeAuthDialog.ShowSaveTokenCheckbox = false;
			storeAuthDialog.HasCancel = true;
			storeAuthDialog.ActionCaption = Properties.Resources.MusicStoreAuthDefaultAction;

			// These values are read before the command reference is dropped.
			string plc = go2StoreAuthCommand.Plc;
			bool isBrowser = go2StoreAuthCommand.IsBrowserSuccessful;
			authLink = go2StoreAuthCommand.AuthLink;
			// Set before polling starts; OnMainFormActivated nudges the poll only in this state.
			AuthState = AuthenticationState.Waiting4Confirmation;
			go2StoreAuthCommand.Completed -= OnGo2AuthCompleted;
			go2StoreAuthCommand.CommandError -= OnGo2StoreAuthError;
			go2StoreAuthCommand = null;

			if (!isBrowser)
			{
				// when browser was not found on the user's machine (or LaunchBrowser command failed) then 
				// put link in the clipboard and tell the user to open it in their browser.
				Clipboard.SetText(authLink);
				storeAuthDialog.DialogTitle = Properties.Resources.MusicStoreBrowserLaunchErrorTitle;
				storeAuthDialog.DialogMessage = Properties.Resources.MusicStoreBrowserLaunchErrorMessage;
				storeAuthDialog.HasLinkField = true;
				storeAuthDialog.Link = authLink;
			}
			else
			{
				// user has a browser - tell them to authenicate in the browser.
				storeAuthDialog.DialogTitle = Properties.Resources.MusicStoreAuthDefaultTitle;
				storeAuthDialog.DialogMessage = Properties.Resources.MusicStoreAuthDefaultMessage;
				storeAuthDialog.HasLinkField = false;
			}
			// move the dialog up.
			storeAuthDialog.BringToFront();

			// launch the polling command with a 10 seconds interval.
			var span = new TimeSpan(0, 0, 10);
			pollCommand = new UserLinkPollCommand(span, span, Did, plc);
			pollCommand.Stopped += OnPollingStopped;
			pollCommand.StartCommand();
		}

		/// <summary>
		/// Fetch service token and finish auth IF the service has returned a valid token.
		/// 
		/// Note that the polling command fires the Stopped event when it's about to get completed
		/// NO matter what the normal/error state was. Then, upon success - the pollCommand.Token
		/// would have a valid value. Thus, checking it is all there is needed to properly complete
		/// auth process.
		/// </summary>
		private void OnPollingStopped(object sender, EventArgs e)
		{
			// Stopped may be raised off the UI thread, so the call is re-posted to the dialog's
			// thread before controls or state are touched.
			if (storeAuthDialog.InvokeRequired)
			{
				storeAuthDialog.BeginInvoke(new EventHandler(OnPollingStopped), new object[] { sender, e });
				return;
			}
			authLink = null;
			// got token!
			if (!string.IsNullOrEmpty(pollCommand.Token))
			{
				ServiceToken = pollCommand.Token;
				storeAuthDialog.HasCancel = false;
				storeAuthDialog.HasLinkField = false;
				storeAuthDialog.ActionCaption = Properties.Resources.MusicStoreAuthCompleteActionCaption;
				storeAuthDialog.DialogMessage = Properties.Resources.MusicStoreAuthCompleteMessage;
				storeAuthDialog.DialogTitle = Properties.Resources.MusicStoreAuthCompleteTitle;
				storeAuthDialog.ShowSaveTokenCheckbox = true;
				storeAuthDialog.BringToFront();

				pollCommand.Stopped -= OnPollingStopped;
				pollCommand = null;
			}
			// didn't and the link has died (timed out)
			else
			{
				// Without a token, Stop closes the dialog and returns the state to
				// NotAuthenticated; AuthEnd is not raised here.
				Stop();
			}
		}

		/// <summary>
		/// When the user returns to the lanviRo app, nudge the polling command to 
		/// try and authenticate. Otherwise, we'll have to wait for the polling command's
		/// interval to expire before trying agagin.
		/// </summary>
		private void OnMainFormActivated(object sender, EventArgs e)
		{
			// Only nudges a poll that is still running.
			if (AuthState == AuthenticationState.Waiting4Confirmation && pollCommand != null && pollCommand.Status != RepeatableCommandStatus.Stopped)
				pollCommand.ExecuteNow();
		}

		/// <summary>
		/// Handle user actions that might be generated by the auth dialog depending oh theiwr
		/// action and the state of auth process.
		/// </summary>
		private void OnAction(object sender, EventArgs e)
		{
			switch (AuthState)
			{
				// no session... Start the auth process.
				case AuthenticationState.NotAuthenticated:
				// Waiting4Confirmation also starts a fresh link request, which serves as the retry
				// path.
				case AuthenticationState.Waiting4Confirmation:
					if (pollCommand != null)
					{
						pollCommand.Stopped -= OnPollingStopped;
						if (pollCommand.Status != RepeatableCommandStatus.Stopped)
							pollCommand.StopCommand();
						pollCommand = null;
					}
					go2StoreAuthCommand = new OpenBrowserForStoreAuthCommand(Did, Asin);
					go2StoreAuthCommand.Completed += OnGo2AuthCompleted;
					go2StoreAuthCommand.CommandError += OnGo2StoreAuthError;
					// done this way to prevent from being called twice from within the command.
					var command = go2StoreAuthCommand;
					ThreadPool.QueueUserWorkItem(state => command.Execute());
					storeAuthDialog.ShowProgressWheel();
					break;
				// when user confirms their store choice we save the token upon request (only if there IS a valid token).
				case AuthenticationState.Authenticated:
					// Without the checkbox, the token is kept in memory only and is not written to
					// preferences.
					if (storeAuthDialog.SaveToken)
						PersistServiceToken();
					Stop();

					// reset the "confirm store purchases" setting if it's still on so that the purchase with that triggered
					// chooser/auth will tart by itself w/o the reconfirmation step that would not come up if setting is "on".
					preferencesModel.PurchaseWithoutConfirmation = false;
					preferencesModel.SaveAndNotifyIfDirty();
					
					// Raised after Stop. Stop leaves the Authenticated state intact, so listeners
					// see IsAuthenticated true.
					AuthEnd(this, EventArgs.Empty);
					break;
			}
		}

		/// <summary>
		/// Completion and cleanup on cancel by the user.
		/// </summary>
		private void OnCancel(object sender, EventArgs e)
		{
			Stop();
			// A cancel always ends the flow for listeners, whatever state it was in.
			AuthEnd(this, EventArgs.Empty);
		}

		/// <summary>
		/// Save the token in a background thread so it won't block UI activities for which it's not really important.
		/// </summary>
		private void PersistServiceToken()
		{
			// ServiceToken is read when the work item runs, not when it is queued.
			ThreadPool.QueueUserWorkItem(state =>
			{
				preferencesModel.AmazonToken = ServiceToken;
				preferencesModel.SaveAndNotifyIfDirty();
			});
		}

		/// <summary>
		/// Dispose objects used herein.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the dialog and the poll command are released here.
			if (disposing)
			{
				if (storeAuthDialog != null)
				{
					storeAuthDialog.Close();
					storeAuthDialog = null;
				}
				if (pollCommand != null)
				{
					pollCommand.Dispose();
					pollCommand = null;
				}
			}
		}
	}
}
