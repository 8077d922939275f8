/*
 * Runs passcode authentication for a network-connected device and keeps the authentication view's
 * spinner, status text and passcode box in step with it. OnAuthenticate subscribes to the device
 * repository's presence event, starts a 30-second timer for that repository, and begins
 * authentication with a completion callback. The outcome then comes from the presence event, the
 * timer, or an error passed to the callback, and each of these runs under threadLock and acts only
 * if the repository still belongs to the current Device. Every view change is posted through
 * BeginInvokeOnMainThread, since timer ticks arrive on thread-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Timers;
using System.Windows.Forms;
using LanviRo.Desktop.Forms.Views;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Timer = System.Timers.Timer;
using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
    internal class DeviceAuthenticationController : IController
    {
        private readonly DeviceAuthenticationView view;
        /// <summary>
        /// Guards device and timeoutTimers. It is taken again by nested calls such as the Device
        /// property, which works because lock is re-entrant on the same thread.
        /// </summary>
        private readonly object threadLock = new object();

        private IDevice device;
        /// <summary>
        /// One timer per repository ID; timers are stopped but never removed, so a later attempt on
        /// the same repository reuses its timer.
        /// </summary>
        private IDictionary<string, Timer> timeoutTimers = new Dictionary<string, Timer>(1);

        [Ninject.Core.Inject]
        public DeviceAuthenticationController()
        {
            view = DTInject.Kernel.Get<DeviceAuthenticationView>();
            view.Authenticate += OnAuthenticate;
            view.HelpClick += OnHelpClick;
            InitializeViewState();
        }

        public IDevice Device
        {
            get
            {
                lock (threadLock)
                {
                    return device;
                }
            }
            set
            {
                lock(threadLock)
                {
                    device = value;
                }
            }
        }

        private void OnAuthenticate(object sender, EventArgs e)
        {
            lock (threadLock)
            {
                // Without a device the click does nothing.
                if (Device != null)
                {
                    ViewStateLoginStarted();

                    try
                    {
                        // The presence handler and timer are in place before Authenticate is
                        // called, so a presence change or timeout during the call is still seen.
                        Device.MediaRepository.PresentEvent += MediaRepository_PresentEvent;
                        RegisterTimeout(Device);
                        Device.Authenticate(view.GetPasscode(), AuthenticationComplete);
                    }
                    catch (Exception ex)
                    {
                        // If starting authentication throws, the timer and presence handler set up
                        // above are undone before the failure is shown and logged.
                        UnregisterTimeout(Device.MediaRepository.ID);
                        Device.MediaRepository.PresentEvent -= MediaRepository_PresentEvent;
                        ViewStateLoginFailed(ex);
                        ErrorLog.Default.WriteError(ex, "DeviceAuthenticationController.OnAuthenticate()");
                    }
                }
            }
        }

        private void RegisterTimeout(IDevice device)
        {
            Timer timeout = null;
            // An existing timer is stopped and started again, so its 30-second count restarts from
            // this attempt.
            if (timeoutTimers.ContainsKey(device.MediaRepository.ID))
            {
                timeout = timeoutTimers[device.MediaRepository.ID];
                timeout.Stop();
            }
            else
            {
                timeout = new Timer();
                timeout.Interval = 30000;
                timeout.Elapsed += OnTimeout;
                // With AutoReset the timer keeps firing every 30 s until UnregisterTimeout stops
                // it.
                timeout.AutoReset = true;
                timeoutTimers.Add(device.MediaRepository.ID, timeout);
            }
            timeout.Start();
        }

        private void UnregisterTimeout(string repositoryId)
        {
            lock (threadLock)
            {
                if (timeoutTimers.ContainsKey(repositoryId))
                {
                    Timer timeout = timeoutTimers[repositoryId];
                    timeout.Stop();
                }                
            }            
        }

        private void OnTimeout(object sender, ElapsedEventArgs e)
        {
            lock (threadLock)
            {
                Timer timeout = (Timer) sender;
                string repoId = null;
                // The sender is mapped back to its repository ID by reference; a timer not found
                // in the dictionary is ignored.
                foreach (KeyValuePair<string, Timer> kvp in timeoutTimers)
                {
                    if (timeout == kvp.Value)
                    {
                        repoId = kvp.Key;
                        break;
                    }                    
                }

                if (repoId != null)
                    UpdateDisplay(repoId, true);
            }
        }

        private void OnHelpClick(object sender, EventArgs e)
        {
            CommonFunctions.OpenBrowser(Properties.Resources.DTAirSyncManualConnectUrl);
        }

        private void MediaRepository_PresentEvent(object sender, EventArgs e)
        {
            UpdateDisplay(((IMediaRepository)sender).ID, false);
        }

        private void UpdateDisplay(string repositoryId, bool isTimeout)
        {
            lock (threadLock)
            {                
                // Events from a repository that is no longer the current Device's are ignored.
                if (IsCurrentRepository(repositoryId))
                {
                    UnregisterTimeout(repositoryId);
                    Device.MediaRepository.PresentEvent -= MediaRepository_PresentEvent;

                    // The repository's Present state, not which path called, decides the result,
                    // so a timeout that fires after the repository became present still counts as
                    // a successful login.
                    if (Device.MediaRepository.Present)
                    {
                        ViewStateLoginSucceeded();
                        // On success the sidebar controller is told about the authenticated
                        // device, and the view manager is asked to show the sync view if the
                        // authentication view is visible.
                        DTInject.Kernel.Get<SideBarDeviceController>().OnDeviceAuthenticated(Device);
                        DTInject.Kernel.Get<Classes.IViewManager>().ShowSyncViewIfAuthenticationViewIsVisible(Device);
                    }
                    else
                    {
                        // A presence event without presence resets the form for a new passcode; a
                        // timeout shows the timeout message instead.
                        if (!isTimeout)
                            InitializeViewState();
                        else
                            ViewStateLoginTimeout();                        
                    }
                }
            }
        }

        private bool IsCurrentRepository(string repositoryId)
        {
            return Device != null && Device.MediaRepository.ID.Equals(repositoryId); 
        }

        public void Start()
        {
            lock (threadLock)
            {
                // Device must be set before Start; an authentication already running shows the
                // pending state rather than an empty form.
                if (Device.IsAuthenticating)
                    ViewStateLoginStarted();
                else
                    InitializeViewState();
            }
        }

        public void Stop()
        {
        }

        public DeviceAuthenticationView View
        {
            get { return view; }
        }

        /// <summary>
        /// Only failures are handled here; success is detected through the presence event. Cleanup
        /// and logging run for any failed device, but the view changes only if that device is still
        /// the current one.
        /// </summary>
        private void AuthenticationComplete(IDevice authenticatedDevice, Exception error)
        {
            lock (threadLock)
            {
                if (error != null)
                {
                    UnregisterTimeout(authenticatedDevice.MediaRepository.ID);
                    authenticatedDevice.MediaRepository.PresentEvent -= MediaRepository_PresentEvent;
                    if (IsCurrentRepository(authenticatedDevice.MediaRepository.ID))
                        ViewStateLoginFailed(error);
                    ErrorLog.Default.WriteError(error, "DeviceAuthenticationController.AuthenticationComplete");
                }
            }
        }

        private void InitializeViewState()
        {
            view.BeginInvokeOnMainThread(delegate
                                             {
                                                 view.HideSpinner();
                                                 view.HideErrorMessage();
                                                 view.ClearPasscode();
                                             });
        }

        private void ViewStateLoginStarted()
        {
            view.BeginInvokeOnMainThread(delegate
                                             {
                                                 view.ShowSpinner();
                                                 view.ShowStatusMessage(Properties.Resources.AirSyncAuthScreenPending,
                                                                        false);
                                             });
        }

        private void ViewStateLoginSucceeded()
        {
            view.BeginInvokeOnMainThread(delegate
                                             {
                                                 view.HideSpinner();
                                                 view.ShowStatusMessage(Properties.Resources.AirSyncAuthScreenSuccess,
                                                                        false);
                                             });
        }

        private void ViewStateLoginFailed(Exception ex)
        {
            string errorMessage;

            // A forbidden response maps to the passcode error, and so does a null error. Any other
            // error gets the network message, with the HTTP status name added when a response
            // exists, for example "... (NotFound)".
            if (ex != null && CommonFunctions.IsHttpForbidden(ex))
                errorMessage = Properties.Resources.AirSyncAuthScreenPasscodeError;
            else if (ex != null)
            {
                errorMessage = Properties.Resources.AirSyncAuthScreenNetworkError;

                WebException wex = ex as WebException;
                if (wex != null && wex.Response != null)
                {
                    HttpWebResponse response = wex.Response as HttpWebResponse;
                    if (response != null)
                        errorMessage += " (" + response.StatusCode + ")";
                }
            }
            else
                errorMessage = Properties.Resources.AirSyncAuthScreenPasscodeError;

            // The message is built on the calling thread; only the view updates are posted to the
            // UI thread.
            view.BeginInvokeOnMainThread(delegate
                                             {
                                                 view.HideSpinner();
                                                 view.ShowStatusMessage(errorMessage, true);
                                                 view.ClearPasscode();
                                             });
        }

        private void ViewStateLoginTimeout()
        {
            view.BeginInvokeOnMainThread(delegate
            {
                view.HideSpinner();
                view.ShowStatusMessage(Properties.Resources.AirSyncAuthScreenAuthTimeout, true);
                view.ClearPasscode();
            });
        }
    }
}
