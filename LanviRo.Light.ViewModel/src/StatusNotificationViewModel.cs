using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using LanviRo.Light.Command;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.ViewModel {
    /// <summary>
    /// Handles status notifications like the sync status to the user.
    /// </summary>
    public class StatusNotificationViewModel : ViewModelBase {
        /// <summary>
        /// Keeps repeated Start calls from subscribing twice. Each extra += would add another
        /// handler and show a duplicate balloon.
        /// </summary>
        private bool eventRegistered;

        /// <summary>
        /// nextBalloonId is set when a balloon is requested. currentBalloonId takes that value only
        /// once the view reports the balloon shown, so a click maps to the balloon actually on
        /// screen. A null id is a balloon with no device, and clicking it opens nothing.
        /// </summary>
        private string nextBalloonId;
        private string currentBalloonId;

        private IUserPreferencesModel userPrefs;
        private readonly DispatcherTimer balloonClickTimer;
        private bool isWindowVisible;
        private bool balloonGotClicked;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusNotificationViewModel" /> class.
        /// </summary>
        /// <param name="devicesVM">The devices.</param>
        public StatusNotificationViewModel(DevicesViewModel devicesVM) {
            // A DispatcherTimer ticks on the dispatcher of the thread that created it, so
            // construct this on the UI thread.
            balloonClickTimer = new DispatcherTimer();

            // this seems to eliminate the bouncing effect when we click away.
            balloonClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 25);

            // Clears the flag. Setting it to false also stops the timer, so it fires once per
            // click.
            balloonClickTimer.Tick += delegate {
                lock (this) {
                    BalloonGotClicked = false;
                }
            };

            QuitCommand = new RelayCommand(() => new ExitCommand(false).Execute());
            ConnectCommand = new ShowAirSyncConnectCommand(
                                selectedDeviceId => devicesVM.StartAirSyncConnect(selectedDeviceId));
            DevicesVM = devicesVM;
            userPrefs = DtModel.Instance.UserPreferences;
        }

        /// <summary>
        /// Starts handling status notifications.
        /// </summary>
        public void Start() {
            RegisterEvents();
        }

        private void RegisterEvents() {
            if (!eventRegistered) {
                SyncExecutor.Instance.SyncCompleted += OnSyncCompleted;
                SyncExecutor.Instance.SyncError += OnSyncError;
                DevicesVM.ShowDeviceView += OnShowDeviceView;
                // DevicesVM is assigned in the constructor, so it is never null by the time Start
                // runs.
                DevicesVM.DeviceRequirsAuth += OnDeviceRequirsAuth;
                DevicesVM.DeviceNotSupported += OnDeviceNotSupported;
                eventRegistered = true;
            }
        }

        private void UnregisterEvents() {
            if (eventRegistered) {
                SyncExecutor.Instance.SyncCompleted -= OnSyncCompleted;
                SyncExecutor.Instance.SyncError -= OnSyncError;
                DevicesVM.ShowDeviceView -= OnShowDeviceView;
                DevicesVM.DeviceRequirsAuth -= OnDeviceRequirsAuth;
                DevicesVM.DeviceNotSupported -= OnDeviceNotSupported;
                eventRegistered = false;
            }
        }

        private void OnSyncCompleted(object sender, SyncResultEventArgs e) {
            // HideSyncAlerts suppresses both completed and error balloons. The not-supported
            // balloon ignores every preference.
            if (userPrefs.HideSyncAlerts) return;
            var message   = SyncViewModel.MessageFromSyncResult(e.EngineResult);
            // With the format "Sync Report From {0}" and a device named "Phone", the title is
            // "Sync Report From Phone".
            var title     = String.Format(CultureInfo.CurrentCulture, Resources.SyncResultReport, e.Device.Name);
            ShowDeviceBalloon(e.Device.Id, title, message);
        }

        private void OnSyncError(object sender, SyncErrorEventArgs e) {
            if (userPrefs.HideSyncAlerts) return;
            var message = Resources.SyncResultFatal;
            var title   = String.Format(CultureInfo.CurrentCulture, Resources.SyncResultReport, e.Device.Name);
            ShowDeviceBalloon(e.Device.Id, title, message);
        }

        private void OnDeviceRequirsAuth(object sender, DeviceViewModelEventArgs e) {
            if (userPrefs.HideAirSyncAlerts) return;
            var title   = String.Format(Resources.BalloonClickToPairTitle, e.ViewModel.DeviceName);
            var message = Resources.BalloonClickToPair;
            ShowDeviceBalloon(e.ViewModel.DeviceId, title, message);
        }

        private void OnDeviceNotSupported(object sender, BalloonEventArgs e) {
            // A null id lets this balloon show even while the window is visible.
            ShowDeviceBalloon(null, e.Title, e.Message);
        }

        /// <summary>
        /// Gets the command that implements the application quit.
        /// </summary>
        /// <value>The quit command.</value>
        /// <remarks>
        /// Note: MVVM convension (not corba) is object then action. e.g. exit button would be 
        /// <code>
        ///    Command="QuitCommand"
        /// </code>
        /// <para/>
        /// DO NOT NAME QuitCommand ExitCommand!!! Thie breaks ubindings for some reason.
        /// </remarks>
        public ICommand QuitCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command that closes the window.
        /// </summary>
        /// <value>The close command.</value>
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Gets the command that starts an AirSync connection to a device.
        /// </summary>
        /// <value>The connect command.</value>
        public ICommand ConnectCommand { get; private set; }

        /// <summary>
        ///  Gets or sets the command that implements the rescan.
        /// </summary>
        /// <value>The rescan command.</value>
        public ICommand ScanCommand { get; set; }

        /// <summary>
        /// Gets or sets the command that shows a balloon.
        /// </summary>
        /// <value>The balloon command.</value>
        public ICommand BalloonCommand { get; set; }

        /// <summary>
        /// Gets the associate devices view mode.;.
        /// </summary>
        /// <value>The devices.</value>
        public DevicesViewModel DevicesVM { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the window is visible.
        /// </summary>
        /// <value><c>true</c> if the device view is visible; otherwise, <c>false</c>.</value>
        public bool IsWindowVisible {
            get {
                return isWindowVisible;
            }
            set {
                if (isWindowVisible == value) {
                    return;
                }
                isWindowVisible = value;
                RaisePropertyChanged("IsWindowVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the balloon got clicked.
        /// </summary>
        /// <value><c>true</c> if [balloon got clicked]; otherwise, <c>false</c>.</value>
        public bool BalloonGotClicked {
            get {
                return balloonGotClicked;
            }

            // Setting true restarts the timer, so a quick second click extends the 25 ms window.
            // Setting false stops it.
            private set {
                if (value) {
                    if (balloonClickTimer.IsEnabled) {
                        balloonClickTimer.Stop();
                    }

                    balloonClickTimer.Start();
                } else {
                    if (balloonClickTimer.IsEnabled) {
                        balloonClickTimer.Stop();
                    }
                }

                balloonGotClicked = value;
            }
        }

        /// <summary>
        /// Called when [balloon click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void OnBalloonClick(object sender, EventArgs e) {
            // Shares the lock with OnBalloonShown and ShowDeviceBalloon so the balloon ids change
            // together.
            lock (this) {
                BalloonGotClicked = true;
                // we cant actually trust this sender because the balloon is bound to the view which is set as text... racheting the sender
                // holds on to a prevous state value which makes all balloons click to the same individual time... so we basically search for the device
                // a manual approach... we cant make the balloons datatemplates because WPF doesnt do DataTemplates on ToolTips which are treated like windows...
                if (currentBalloonId != null) {
                    // The first device with a matching id wins. If none matches, nothing opens.
                    foreach (var device in DevicesVM.Devices) {
                        if (device.DeviceId == currentBalloonId) {
                            device.ShowDeviceViewCommand.Execute(null);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when balloon is shown.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void OnBalloonShown(object sender, EventArgs e) {
            lock (this) {
                currentBalloonId = nextBalloonId;
            }
        }

        private void ShowDeviceBalloon(string deviceId, string title, string message) {

            // Device balloons are suppressed while the tray window is visible.
            if (!String.IsNullOrEmpty(deviceId) && IsWindowVisible) {
                return;
            }

            // This is also called with a null id for balloons that have no device.
            if (DevicesVM.IsWindowActive(deviceId)) return;

            lock (this) {
                // If two balloons are requested before the first shows, the later id wins.
                nextBalloonId = deviceId;
            }
            // BalloonCommand is set from outside. It must be assigned before the first event
            // arrives, or this throws.
            BalloonCommand.Execute(new BalloonEventArgs(title, message));
        }

        private void OnShowDeviceView(object sender, DeviceViewModelEventArgs e) {
            // Only a user-invoked device view closes the tray window. CloseCommand must be set by
            // then.
            if (e.IsUserInvoked) {
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// Override this method to cleanup VM. For example: removing event listeners.
        /// </summary>
        public override void Cleanup() {
            // The SyncExecutor.Instance events would otherwise keep this view model reachable and
            // still showing balloons.
            UnregisterEvents();
            base.Cleanup();
        }
    }
}
