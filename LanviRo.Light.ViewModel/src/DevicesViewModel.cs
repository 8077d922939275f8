/*
 * Keeps a UI-thread list of device view models in step with the shared device manager and tells
 * the view when to show, close or authenticate a device window. Manager events arrive on any
 * thread and are marshalled through Post onto the dispatcher before the collection is touched. A
 * new view model is built per arrival, and its own show and close requests are forwarded through
 * this class's events. Ids of AirSync devices lost while their window was visible are remembered,
 * so a later arrival of that id reopens the window in restore mode. Manual AirSync connects by
 * address go through one shared ConnectDeviceViewModel.
 */
#region references
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Collections.Concurrent;
using System.Windows.Threading;
using Solbenex.Components.Common;
using Solbenex.Repository;
using System.Windows;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using LanviRo.Light.Command;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;
#endregion

namespace LanviRo.Light.ViewModel
{
    public class DevicesViewModel : DtViewModelBase
    {
        #region Constructors & Finalizers
        public DevicesViewModel(Dispatcher dispatcher) : base(dispatcher)
        {
            // The connect view model is created once and reused for every manual connect, so its
            // IpAddress always holds the address of the latest attempt.
            connectDeviceVM = new ConnectDeviceViewModel(dispatcher);
            connectDeviceVM.ConnectionResolved += OnConnectionResolved;
            
            deviceModel = DtModel.Instance.DeviceManager;
            deviceModel.BonjourFailedToStart += OnBonjourFailedToStart;
            deviceModel.DeviceArrived += OnDeviceArrived;
            deviceModel.DeviceDeparted += OnDeviceDeparted;
            deviceModel.DeviceUnmounted += OnDeviceUnmounted;
            deviceModel.DeviceMounted += OnDeviceMounted;
            deviceModel.DeviceUpdated += OnDeviceUpdated;
            deviceModel.DeviceNotSupported += OnDeviceNotSupported;
            deviceModel.DeviceRejected += OnDeviceRejected;

            OpenFaqCommand = new NavigateUrlCommand();
        }
        #endregion
        #region Events
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler<DeviceViewModelEventArgs> ShowDeviceView = (sender, e) => { };
        public event EventHandler<DeviceViewModelEventArgs> CloseDeviceView = (sender, e) => { };
        public event EventHandler<DeviceViewModelEventArgs> DeviceRequirsAuth = (sender, e) => { };
        public event EventHandler<BalloonEventArgs> DeviceNotSupported = (sender, e) => { };

        #endregion
        #region Methods
        public void Start()
        {
            // Loading runs on a thread-pool thread so the caller is not blocked. Any arrivals it
            // triggers reach the UI through Post.
            ThreadPool.QueueUserWorkItem(x =>
           {
               DtModel.Instance.DeviceManager.LoadConnectedDevices();
               // The AirSync devices connected by address in earlier runs, now that arrivals are heard.
               DtModel.Instance.DeviceManager.ConnectPersistedDntpDevices();
           }, null);
        }
        #endregion
        #region Properties
        public ObservableCollection<DeviceViewModel> Devices
        {
            get
            {
                return devices;
            }
        }

        public bool AnyDevices
        {
            get
            {
                return devices.Count > 0;
            }
        }

        public ICommand OpenFaqCommand
        {
            get; private set;
        }

        #endregion
        #region Internal
        public void StartAirSyncConnect(string ipAddress)
        {
            // Init runs before the show event on the dispatcher, so the view receives an already
            // initialised connect view model.
            dispatcher.BeginInvoke(new System.Action(() =>
            {
                connectDeviceVM.Init(ipAddress);
                OnShowDeviceView(this, new DeviceViewModelEventArgs(connectDeviceVM, true, WindowMode.Manual));
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        public bool IsWindowActive(string deviceId)
        {
            // A null or empty id, or an id with no matching view model, reports an inactive
            // window.
            if (string.IsNullOrEmpty(deviceId))
            {
                return false;
            }

            var devVM = Get(deviceId);
            return devVM != null && devVM.IsWindowActive;
        }
        #endregion
        #region Event handlers
        private void OnConnectionResolved(object sender, EventArgs e)
        {
            // Device ids are matched against the address typed for the connect, so the manually
            // connected device is found by that address. If nothing matches, nothing is shown.
            var res = devices.Where(x => x.DeviceId.Equals(connectDeviceVM.IpAddress));
            if(res.Any())
            {
                var evArgs = new DeviceViewModelEventArgs(res.First(), false, WindowMode.Manual);
                    dispatcher.BeginInvoke(new System.Action<DeviceViewModelEventArgs>(x => OnShowDeviceView(this, x)), evArgs);
            }
        }

        private void OnDeviceDeparted(object sender, DeviceEventArgs e)
        {
            Post(device =>
            {
                var devVM = Get(device.Id);
                if (devVM != null)
                {
                    // Any running sync is interrupted before the view model is cleaned up and
                    // removed.
                    devVM.InterruptSync();
                    // Only an AirSync device whose window is still visible counts as a lost
                    // connection. That window stays open, and its id is kept so the device can be
                    // restored when it returns.
                    devVM.IsConnectionLost = devVM.IsDntp && devVM.IsWindowVisible;
                    Remove(devVM);

                    if(!devVM.IsConnectionLost)
                    {
                        CloseDeviceView(this, new DeviceViewModelEventArgs(devVM, false));
                    }

                    if(devVM.IsConnectionLost)
                    {
                        interruptedDevices.Add(devVM.DeviceId);
                    }
                    // Collection changes do not notify AnyDevices, so it is raised by hand after
                    // every add or remove.
                    RaisePropertyChanged(AnyDevicesPropertyName);
                }
            }, e.Device);
        }

        private void OnDeviceArrived(object sender, DeviceEventArgs e)
        {
            Post(device =>
            {
                // An arrival with an id already in the list replaces the old view model, so each
                // id appears at most once and Get returns a single match.
                var drivesWithSameId = devices.Where(x => x.DeviceId.Equals(device.Id));
                if(drivesWithSameId.Any())
                {
                    Remove(drivesWithSameId.First());
                }

                var devVM = new DeviceViewModel(device, dispatcher);
                devVM.ShowDeviceView += OnShowDeviceView;
                devVM.CloseDeviceView += OnCloseDeviceView;
                devices.Add(devVM);
                // The interrupted mark is consumed here, so only the first arrival after a lost
                // connection restores the window.
                var wasInterrupted = interruptedDevices.Contains(devVM.DeviceId);
                if (wasInterrupted)
                {
                    interruptedDevices.Remove(devVM.DeviceId);
                }

                // The checks run in order and at most one fires. For example, a returning AirSync
                // device that is not mounted and not the current manual address, but is in the
                // interrupted set, opens with Restore. A device needing authentication is only
                // reported when none of the earlier cases apply.
                if (devVM.IsDeviceMounted && devVM.ShowOnConnect)
                {
                    OnShowDeviceView(this, new DeviceViewModelEventArgs(devVM, false));
                }
                else if(IsManualConnect(devVM))
                {
                    OnShowDeviceView(this, new DeviceViewModelEventArgs(devVM, false, WindowMode.Manual));
                }
                else if (wasInterrupted)
                {
                    OnShowDeviceView(this, new DeviceViewModelEventArgs(devVM, false, WindowMode.Restore));
                }
                else if (devVM.RequiresAuth)
                {
                    OnDeviceRequiresAuth(this, new DeviceViewModelEventArgs(devVM, false));
                }
                RaisePropertyChanged(AnyDevicesPropertyName);
            }, e.Device);
        }
                
        private bool IsManualConnect(IDeviceViewModel viewModel)
        {
            // True only for an AirSync device whose id equals the address of the current manual
            // connect attempt.
            return viewModel.IsDntp && viewModel.DeviceId == connectDeviceVM.IpAddress;
        }
        private void Remove(DeviceViewModel viewModel)
        {
            // Handlers are detached before Cleanup, so a removed view model can no longer raise
            // show or close requests through this class.
            viewModel.ShowDeviceView -= OnShowDeviceView;
            viewModel.CloseDeviceView -= OnCloseDeviceView;
            viewModel.Cleanup();
            devices.Remove(viewModel);
        }

        private void OnShowDeviceView(object sender, DeviceViewModelEventArgs e)
        {
            ShowDeviceView(sender, e);
        }

        private void OnCloseDeviceView(object sender, DeviceViewModelEventArgs e)
        {
            CloseDeviceView(sender, e);
        }

        private void OnDeviceRequiresAuth(object sender, DeviceViewModelEventArgs e)
        {
            DeviceRequirsAuth(sender, e);
        }

        private void OnDeviceUnmounted(object sender, DeviceEventArgs e)
        {
            DeviceStatusChanged(e.Device, false);
        }

        private void OnDeviceMounted(object sender, DeviceEventArgs e)
        {
            DeviceStatusChanged(e.Device, true);    
        }

        private void OnDeviceUpdated(object sender, DeviceEventArgs e)
        {
            DeviceStatusChanged(e.Device, false);
        }
        
        private void OnBonjourFailedToStart(object sender, EventArgs e)
        {
            // When the Bonjour service fails, discovery falls back to scanning for AirSync
            // devices. A scan already in progress is not started twice.
            if (!deviceModel.IsScanInProgress)
            {
                deviceModel.StartScanForDntpDevices();
            }
        }

        private void OnDeviceNotSupported(object sender, DeviceInfoEventArgs e)
        {
            Action op = null;
            {
                string title = null, message = null;

                // Only these two statuses produce a balloon. Any other status leaves title null
                // and nothing is posted.
                if (e.DeviceStatus == DeviceStatus.PlayerVersionTooHigh)
                {
                    title = Resources.BalloonUpgradeWindowsAppTitle;
                    message = Resources.BalloonUpgradeWindowsAppMessage;
                }
                else if (e.DeviceStatus == DeviceStatus.PlayerVersionTooLowForMTPSupport)
                {
                    title = Resources.BalloonMTPNotSupportedTitle;
                    message = string.Format(CultureInfo.CurrentCulture, Resources.BalloonMTPNotSupportedMessage, e.DeviceName);
                }

                if (!string.IsNullOrEmpty(title))
                {
                    if (op == null)
                    {
                        // The closure captures title and message, so the balloon shows the text
                        // chosen above.
                        op = new Action(() =>
                        {
                            DeviceNotSupported(this, new BalloonEventArgs(title, message));
                        });
                    }

                    Post(op);
                }
            }
        }

        private void OnDeviceRejected(object sender, DeviceInfoEventArgs e)
        {
            // A rejection without an id is dropped before anything is posted to the dispatcher.
            if (string.IsNullOrEmpty(e.DeviceId))
            {
                return;
            }

            Post(() =>
            {
                // The error is shown only if the rejected device is the AirSync address currently
                // being connected. Rejections of other devices are ignored.
                if (e.Protocol == ApplicationProtocol.AirSync && connectDeviceVM.IsConnecting && connectDeviceVM.IpAddress == e.DeviceId)
                {
                    connectDeviceVM.SetError(Resources.ConnectingAirSyncRejected);
                }
            });
        }
        #endregion
        #region Privates
        private DeviceViewModel Get(string deviceId)
        {
            // Returns the first view model with the given id, or null when none matches.
            var devVMs = devices.Where(x => x.DeviceId.Equals(deviceId));
            if(!devVMs.Any())
            {
                return null;
            }
            return devVMs.First();
        }
        private void DeviceStatusChanged(IDevice device, bool hasMounted)
        {
            // The lookup runs on the dispatcher. A device unknown to the list is ignored.
            Post(d =>
            {
                var devVM = Get(d.Id);
                if (devVM != null)
                {
                    devVM.NotifyObservers(hasMounted);
                }
            }, device);
        }

        private void Post(System.Action<IDevice> del, IDevice device)
        {
            try
            {
                // On the dispatcher thread the delegate runs at once. From other threads it is
                // queued asynchronously, so the catch covers only queuing, not errors raised later
                // inside the delegate.
                if (!dispatcher.CheckAccess())
                {
                    dispatcher.BeginInvoke(del, device);
                }
                else
                {
                    del(device);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "");
            }
        }
        #endregion
        #region Data
        /// <summary>
        /// Must match the AnyDevices property name, or bindings will not refresh.
        /// </summary>
        private const string AnyDevicesPropertyName = "AnyDevices";
        private ObservableCollection<DeviceViewModel> devices = new ObservableCollection<DeviceViewModel>();
        /// <summary>
        /// Ids of AirSync devices that departed while their window was visible. An id is removed
        /// when that device arrives again.
        /// </summary>
        private ISet<string> interruptedDevices = new HashSet<string>();
        private IDeviceModel deviceModel;
        private ConnectDeviceViewModel connectDeviceVM;
        #endregion
    }

    public class DeviceViewModelEventArgs : EventArgs
    {
        public DeviceViewModelEventArgs(IDeviceViewModel viewModel, bool isUserInvoked)
        {
            this.ViewModel = viewModel;
            this.IsUserInvoked = isUserInvoked;
        }

        /// <summary>
        /// Without this constructor, Mode keeps the default value of WindowMode.
        /// </summary>
        public DeviceViewModelEventArgs(IDeviceViewModel viewModel, bool isUserInvoked, WindowMode mode) : this(viewModel, isUserInvoked)
        {
            this.Mode = mode;
        }

        public IDeviceViewModel ViewModel
        {
            get; private set;
        }

        public bool IsUserInvoked
        {
            get; private set;
        }

        /// <summary>
        /// Unlike the other properties, Mode has a public setter, so receivers can change it after
        /// construction.
        /// </summary>
        public WindowMode Mode
        {
            get; set;
        }
    }
}
