/*
 * Drives device pairing by passcode. The start command asks the device to authenticate, starts a
 * one-minute timer, and then waits for either the device's completion callback or the timer. Both
 * paths stop the timer and pass their result to the UI thread through the base class's Post.
 * There, AuthFailed turns a failure into a user message and the Authorized event reports success.
 * IsAuthenticating, AuthMessage and DisplayError are the bindable state; setting IsAuthenticating
 * to true switches the message to the in-progress text and hides any earlier error.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using LanviRo.Model.Interfaces;
using LanviRo.Light.Command;
using LanviRo.Light.ViewModel.Properties;
using Solbenex.Components.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;

namespace LanviRo.Light.ViewModel
{
    public class DtViewModelBase : ViewModelBase
    {
        protected Dispatcher dispatcher;

        public DtViewModelBase(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Runs the action at once when called on the dispatcher's thread. From any other thread
        /// the action is queued at normal priority, and this method returns before it runs.
        /// </summary>
        protected void Post(Action del)
        {
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, del);
                return;
            }

            del();
        }
    }

    public class AirSyncAuthViewModel : DtViewModelBase
    {
        /// <summary>
        /// One minute, in milliseconds, that the device has to answer before pairing is reported as
        /// timed out.
        /// </summary>
        private const int TIMEOUT = 60000; //ms

        public event EventHandler Authorized = delegate {};
        
        public ICommand StartAuthCommand { get; private set; }
        public ICommand PasscodeEntryCommand { get; private set; }
        public ICommand HelpCommand { get; private set; }
        
        private readonly object timerLock = new object();
        private const string AuthMessagePropertyName = "AuthMessage";
        private const string IsAuthenticatingPropertyName = "IsAuthenticating";
        private const string DisplayErrorPropertyName = "DisplayError";

        #region MEMBERS
        private IDevice device;
        private Timer timeoutTimer;

        private string authMessage;
        /// <summary>
        /// Marked volatile so a write on one thread is seen by reads on other threads.
        /// </summary>
        private volatile bool isAuthenticating;
        private bool displayError;
        #endregion

        // ** Construct and assign ivar's and delegates here.
        public AirSyncAuthViewModel(IDevice device, Dispatcher dispatcher)
            : base(dispatcher)
        {
            this.device = device;
            InitCommands();
            authMessage = Resources.AuthMessagePairDevice;
        }
        #region Properties
        public string AuthMessage
        {
            get { return authMessage; }
            set
            {
                if (authMessage == value)
                    return;
                authMessage = value;
                RaisePropertyChanged(AuthMessagePropertyName);
            }
        }
        public bool IsAuthenticating
        {
            get { return isAuthenticating; }
            set
            {
                if (isAuthenticating == value)
                    return;
                isAuthenticating = value;
                RaisePropertyChanged(IsAuthenticatingPropertyName);

                // Only the start of an attempt changes the message. Going back to false leaves
                // whatever AuthFailed wrote, so an error stays visible after the attempt ends.
                if (isAuthenticating)
                {
                    AuthMessage = Resources.AuthMessagePairingInProgress;
                    DisplayError = false;
                }
            }
        }
        public bool DisplayError
        {
            get { return displayError; }
            set
            {
                if (displayError == value)
                    return;
                displayError = value;
                RaisePropertyChanged(DisplayErrorPropertyName);
            }
        }
        #endregion

        public void ResetAuthMessage()
        {
            AuthMessage = Resources.AuthMessagePairDevice;
            DisplayError = false;
        }

        private void InitCommands()
        {
            StartAuthCommand = new RelayCommand<string>(passcode =>
            {
                // Set first so the in-progress message shows before the request goes out.
                IsAuthenticating = true;
                try
                {
                    StartTimeoutTimer();
                    device.Authenticate(passcode, DeviceAuthComplete);
                    ErrorLog.Default.WriteMessage(
                        "DNTP: Started authentication with " + device.Id);
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "DNTP: Failed to send authentication request to device");
                    StopTimeoutTimer();
                    // A request that throws is reported like a failed reply, so an exception that
                    // isn't a forbidden response shows the network-error text.
                    AuthFailed(ex, false);
                    IsAuthenticating = false;
                }
            });
            PasscodeEntryCommand = new RelayCommand(ResetAuthMessage);
            HelpCommand = new NavigateUrlCommand();
        }

        private void StartTimeoutTimer()
        {
            lock (timerLock)
            {
                // Any earlier timer is disposed first, so repeated starts leave only one timer
                // running. Monitor locks are re-entrant, so calling StopTimeoutTimer while holding
                // timerLock does not block.
                StopTimeoutTimer();

                timeoutTimer = new Timer();
                timeoutTimer.Interval = TIMEOUT;
                timeoutTimer.Elapsed += OnAuthTimeout;
                timeoutTimer.AutoReset = true;
                timeoutTimer.Start();
            }
        }

        private void StopTimeoutTimer()
        {
            lock (timerLock)
            {
                if (timeoutTimer == null) return;
                timeoutTimer.Stop();
                timeoutTimer.Dispose();
                timeoutTimer = null;
            }
        }

        /// <summary>
        /// With no synchronizing object set, System.Timers.Timer raises Elapsed on a thread-pool
        /// thread. That is why the timer is stopped here and the UI state changes only inside Post.
        /// </summary>
        private void OnAuthTimeout(object sender, ElapsedEventArgs e)
        {
            StopTimeoutTimer();
            Post(() =>
                     {
                         AuthFailed(null, true);
                         IsAuthenticating = false;
                     });
        }

        /// <summary>
        /// This is the completion callback handed to device.Authenticate. State changes are wrapped
        /// in Post so they run on the dispatcher thread, whichever thread invokes the callback. The
        /// finally block returns IsAuthenticating to false even if an Authorized handler throws.
        /// </summary>
        private void DeviceAuthComplete(IDevice device, Exception error)
        {
            StopTimeoutTimer();

            Post(() =>
                     {
                         try
                         {
                             if (error != null)
                             {
                                 AuthFailed(error, false);
                                 ErrorLog.Default.WriteError(error,
                                      "DNTP: Authentication completed with error");
                             }
                             else
                             {
                                 Authorized(this, EventArgs.Empty);
                                 ErrorLog.Default.WriteMessage(
                                      "DNTP: Authentication completed successfully");
                             }
                         }
                         finally
                         {
                             IsAuthenticating = false;
                         }
                     });
        }

        /// <summary>
        /// Maps the outcome to a message. A timeout gives the timeout text. An exception that
        /// CommonFunctions.IsHttpForbidden accepts gives the invalid-passcode text, and any other
        /// exception gives the network-error text. No exception and no timeout also falls back to
        /// invalid passcode. For example, a timer expiry calls AuthFailed(null, true) and shows the
        /// timeout message.
        /// </summary>
        private void AuthFailed(Exception ex, bool timeout)
        {
            string msg;
            if (timeout)
                msg = Resources.AuthMessageTimeout;
            else if (ex != null && CommonFunctions.IsHttpForbidden(ex))
                msg = Resources.AuthMessageInvalidPasscode;
            else if (ex != null)
                msg = Resources.AuthMessageNetworkError;
            else
                msg = Resources.AuthMessageInvalidPasscode;

            DisplayError = true;
            AuthMessage = msg;
        }

        /// <summary>
        /// Stops the timer so it cannot fire after cleanup.
        /// </summary>
        public override void Cleanup()
        {
            StopTimeoutTimer();
            base.Cleanup();
        }
    }
}
