/*
 * Presents one device to the UI: it wraps an IDevice, keeps a set of per-category settings view
 * models, and runs manual and automatic sync through SyncViewModel and SyncExecutor. When the
 * device is present the set has four entries (device, music, videos, photos). When it is absent
 * the set holds only a placeholder. Device events arrive here and are handed to Post, and the
 * handlers re-check Device because Cleanup may have cleared it by the time they run. The
 * constructor's order matters: Device, then commands, then view models, then auto sync, because
 * each step reads state the one before it set up. Cleanup undoes every subscription.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LanviRo.Light.Command;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Solbenex.Components.Common;
using Solbenex.Repository;

#endregion

namespace LanviRo.Light.ViewModel {
	public class DeviceViewModel : DtViewModelBase, IDeviceViewModel {
		#region Constants
		private const string IsDeviceMountedPropertyName = "IsDeviceMounted";
		private const string RequiresAuthPropertyName = "RequiresAuth";
		public const string SelectedSettingTypePropertyName = "SelectedSettingType";
		private const string SelectedSyncSettingPropertyName = "SelectedSyncSetting";
		private const string SelectedSyncStepPropertyName = "SelectedSyncStep";
		private const string UserActionVMPropertyName = "UserActionVM";
		private const string IsSyncingPropertyName = "IsSyncing";
		public const string VolumeUsagePropertyName = "VolumeUsage";
		private const string FreeCapacityPropertyName = "FreeCapacity";
		private const string TotalCapacityPropertyName = "TotalCapacity";
		public const string DeviceNamePropertyName = "DeviceName";
		private const string SmallIconPropertyName = "SmallIcon";
		private const string ShowDetailsPropertyName = "ShowDetails";
		#endregion

		#region Private Members
		/// <summary>
		/// Set on the UI thread by OnSyncSettingChanged, and read and cleared on a pool thread
		/// inside settingsLock by the save command, hence volatile.
		/// </summary>
		private volatile bool isSyncSettingChanged;
		/// <summary>
		/// Serializes saving sync settings with the device Refresh in LoadSyncSettings, so the two
		/// never overlap.
		/// </summary>
		private object settingsLock = new object();
		/// <summary>
		/// Holds either exactly one entry (the Device placeholder) or all four setting types;
		/// UpdateViewModels and ClearSettings branch on those counts.
		/// </summary>
		private IDictionary<SettingType, ISettingsViewModel> settings;
		private LibraryViewModel library;
		private AirSyncAuthViewModel auth;
		private SyncViewModel sync;
		/// <summary>
		/// Set at the start of Cleanup so the SyncVM setter raises no property notifications while
		/// tearing down.
		/// </summary>
		private bool isCleanup;
		/// <summary>
		/// Set when auto sync is wanted but may have to wait for the library; ProcessAutoSync
		/// consumes it and a manual sync cancels it.
		/// </summary>
		private bool isQueuedForAutoSync;
		private bool isConnectionLost;
		private IDevice device;
		private SettingType selectedSettingType;
		private DragAndDropViewModel dragAndDrop;
		private ObservableCollection<KeyValuePair<string, double>> volumeUsage = new ObservableCollection<KeyValuePair<string, double>>();
		private ViewModelBase selectedSyncStep;
		private BitmapSource smallIcon;
		private BitmapSource icon;
		private bool isWindowActive;
		private bool isWindowVisible;
		private ExpansionState showDetails;
		#endregion

		#region Public Members
		/// <summary>
		/// Both events start with an empty delegate, so they are raised without a null check.
		/// </summary>
		public event EventHandler<DeviceViewModelEventArgs> ShowDeviceView = delegate { };
		public event EventHandler<DeviceViewModelEventArgs> CloseDeviceView = delegate { };
		#endregion

		#region Ctor
		public DeviceViewModel(IDevice device, Dispatcher dispatcher)
			: base(dispatcher) {
			// Must come first: the setter fills DeviceId and IsDntp, and InitViewModels reads
			// IsDntp to decide whether to create the auth view model.
			Device = device;
			// Commands are built before view models because UpdateViewModels hands SyncCommand to
			// the new SyncViewModel.
			InitCommands();
			InitViewModels();
			// If the library is not initialized yet, the queued flag waits until
			// OnLibraryInitialized calls ProcessAutoSync.
			QueueAutoSync();
			Device.AuthenticationChanged += OnDeviceAuthenticationChanged;
			Device.NameChanged += OnDeviceNameChanged;
			Device.SyncCanceled += OnSyncCancelRequest;
			Device.Refreshed += OnDeviceMemoryChanged;
		}
		#endregion

		#region Private Methods
		private void InitCommands() {
			ShowDeviceViewCommand = new RelayCommand(() => ShowDeviceView(this, new DeviceViewModelEventArgs(this, true)));
			CloseDeviceViewCommand = new RelayCommand(() => {
				if (RequiresAuth) AuthViewModel.ResetAuthMessage();
				CloseDeviceView(this, new DeviceViewModelEventArgs(this, true));
			});
			SaveSyncSettingsCommand = new RelayCommand(() => {
				// First check runs on the UI thread: only dirty settings, no sync shown, device
				// present.
				if (isSyncSettingChanged && !IsSyncing && IsDeviceMounted) {
					// Settings are copied into Device.SyncSettings here, before the background
					// save reads them.
					UpdateDeviceSyncSettings();
					ThreadPool.QueueUserWorkItem(x => {
						lock (settingsLock) {
							// Checked again under the lock because an earlier queued save may
							// already have cleared the flag, or the device may have gone away.
							if (isSyncSettingChanged && IsDeviceMounted) {
								var command = new SaveSyncSettingCommand(Device);
								command.Execute();
								isSyncSettingChanged = false;
							}
						}
					});
				}
			});
			SyncCommand = new RelayCommand(() => {
				// A manual sync consumes any pending auto sync so ProcessAutoSync does not start a
				// second one.
				isQueuedForAutoSync = false;
				// While a sync is shown, the current edits are not pushed into
				// Device.SyncSettings.
				if (!IsSyncing)
					UpdateDeviceSyncSettings();
				SyncVM.Sync();
			}, () => IsSyncEnabled);
			WindowDeactivatedCommand = new RelayCommand(() => SaveSyncSettingsCommand.Execute(null));
			DrawerClosedCommand = new RelayCommand(() => SelectedSyncStep = null);
		}

		/// <summary>
		/// Copies each category's updated settings and import flag into Device.SyncSettings,
		/// skipping absent keys; with only the placeholder present nothing is written. The Device
		/// entry is never copied.
		/// </summary>
		private void UpdateDeviceSyncSettings() {
			if (settings.ContainsKey(SettingType.Music)) {
				Device.SyncSettings.AudioSetting = settings[SettingType.Music].GetUpdatedSettings();
				Device.SyncSettings.ImportDeviceMusic = settings[SettingType.Music].ImportEnabled;
			}
			if (settings.ContainsKey(SettingType.Videos)) {
				Device.SyncSettings.VideoSetting = settings[SettingType.Videos].GetUpdatedSettings();
				Device.SyncSettings.ImportDeviceVideos = settings[SettingType.Videos].ImportEnabled;
			}

			if (settings.ContainsKey(SettingType.Photos)) {
				Device.SyncSettings.PictureSetting = settings[SettingType.Photos].GetUpdatedSettings();
				Device.SyncSettings.ImportDevicePictures = settings[SettingType.Photos].ImportEnabled;
			}
		}

		private void UpdateVolumeUsage() {
			if (Device == null) return;
			if (Device.Present) {
				// Extraction runs on a pool thread with the device passed as state; the result is
				// applied through Post only if a device is still present, so a late result for a
				// removed device is dropped.
				ThreadPool.QueueUserWorkItem(d => {
					var updatedData = VMUtilities.ExtractVolumeUsage((LanviRo.Model.Interfaces.IDevice)d);
					// A null result keeps the previous usage collection.
					if (updatedData == null) return;
					Post(() => {
						if (Device != null && Device.Present)
							VolumeUsage = updatedData;
					});
				}, Device);
			} else {
				// The existing collection is changed in place rather than replaced, so bindings
				// see collection changes but no VolumeUsage property change.
				VolumeUsage.Clear();
				VolumeUsage.Add(new KeyValuePair<string, double>("progress", 360.0));
			}
			// Raised right away, before any background result arrives.
			RaisePropertyChanged(TotalCapacityPropertyName);
			RaisePropertyChanged(FreeCapacityPropertyName);
		}

		private void InitViewModels() {
			settings = new Dictionary<SettingType, ISettingsViewModel>(4);
			library = new LibraryViewModel(this.dispatcher);
			library.Initialized += OnLibraryInitialized;
			// The auth view model exists only for Airsync devices; otherwise AuthViewModel is
			// null, and RequiresAuth is false, which guards its use in the close command.
			if (IsDntp) {
				auth = new AirSyncAuthViewModel(device, dispatcher);
				auth.Authorized += OnAuthorized;
			}
			// The predicate is evaluated on each use, so drag and drop follows mount and sync
			// state as they change.
			dragAndDrop = new DragAndDropViewModel(this.device, () => IsDeviceMounted && !IsSyncing, dispatcher);
			UpdateViewModels();
			// Started after UpdateViewModels so that OnLibraryInitialized finds the settings
			// already populated.
			library.Init();
		}

		private void OnLibraryInitialized(object sender, LibraryEventArgs e) {
			foreach (var settingsVM in settings.Values) InitSetting(settingsVM, e.LibraryStats);
			RaisePropertyChanged(UserActionVMPropertyName);
			SyncCommand.RaiseCanExecuteChanged();
			// Runs any auto sync that was waiting for the library.
			ProcessAutoSync();
		}

		private void OnAuthorized(object sender, EventArgs e) {
			// Marshalled with BeginInvoke; hasMounted is false, so no auto sync or auto show is
			// triggered.
			this.dispatcher.BeginInvoke(new Action(() => NotifyObservers(false)));
		}

		private void UpdateViewModels() {
			if (IsDeviceMounted) {
				// One entry means the unmounted placeholder, which is cleaned up and then
				// overwritten; four entries means everything is already built, so the method
				// returns without raising notifications.
				if (settings.Count == 1) {
					// Cleanup empty device vm
					settings[SettingType.Device].Cleanup();
				} else if (settings.Count == 4) {
					return;
				}
				// Assigning through the setter detaches and cleans up any previous SyncViewModel.
				SyncVM = new SyncViewModel(this.Device, SyncCommand, this.dispatcher);
				settings[SettingType.Device] = new DeviceSettingsViewModel(this.Device);
				settings[SettingType.Music] = new MusicSyncViewModel(this.Device.SyncSettings, library, dispatcher);
				settings[SettingType.Videos] = new VideoSyncViewModel(Device.SyncSettings, library, dispatcher);
				settings[SettingType.Photos] = new PhotoSyncViewModel(Device.SyncSettings, dispatcher);
				foreach (var vm in settings.Values) {
					vm.PropertyChanged += OnSyncSettingChanged;
					vm.UserActionChanged += OnUserActionChanged;
					// If the library is already loaded, stats are applied now; otherwise
					// OnLibraryInitialized applies them later.
					if (library.IsInitialized) InitSetting(vm, library.LibraryStats);
				}
			} else {
				// On unmount: end the sync, drop SyncVM, clear the four view models, install the
				// placeholder and force the Device tab.
				InterruptSync();
				SyncVM = null;
				ClearSettings();
				settings[SettingType.Device] = new DeviceInitViewModel();
				// Notify only if the selection actually moved.
				bool raise = selectedSettingType != SettingType.Device;
				selectedSettingType = SettingType.Device;
				if (raise) RaisePropertyChanged(SelectedSettingTypePropertyName);
			}
			RaisePropertyChanged(SelectedSyncSettingPropertyName);
			UpdateVolumeUsage();
		}

		private void ClearSettings() {
			// Only the four-entry set is torn down; a lone placeholder is left for
			// UpdateViewModels to overwrite.
			if (settings.Count == 4) {
				// Cleanup possible vm's from previous device (could be dntp)
				foreach (var vm in settings.Values) {
					vm.PropertyChanged -= OnSyncSettingChanged;
					vm.UserActionChanged -= OnUserActionChanged;
					vm.Cleanup();
				}
				settings.Clear();
			}
		}

		private void OnUserActionChanged(object sender, EventArgs e) {
			RaisePropertyChanged(UserActionVMPropertyName);
		}

		private void OnSyncSettingChanged(object sender, EventArgs e) {
			// Changes raised while the library is still loading do not mark settings dirty.
			if (!library.IsInitialized)
				return;
			isSyncSettingChanged = true;
			SyncCommand.RaiseCanExecuteChanged();
		}

		private void OnDeviceNameChanged(object sender, EventArgs e) {
			Post(() => {
				if (Device != null)
					RaisePropertyChanged(DeviceNamePropertyName);
			});
		}

		private void OnDeviceAuthenticationChanged(object sender, EventArgs e) {
			ErrorLog.Default.WriteMessage("DNTP: OnDeviceAuthenticationChanged(): " + this.DeviceId);
			Post(() => {
				// Any authentication change ends a running or completed sync before the view
				// models are rebuilt.
				InterruptSync();
				if (Device == null) return;
				if (!Device.IsAuthenticated) AuthViewModel.ResetAuthMessage();
				NotifyObservers(false);
			});
		}

		private void OnSyncCancelRequest(object sender, EventArgs e) {
			Post(() => {
				if (SyncVM != null)
					SyncVM.CancelSync();
			});
		}

		private void OnDeviceMemoryChanged(object sender, EventArgs e) {
			Post(UpdateVolumeUsage);
		}
		#endregion
		
		#region Internal Methods
		/// <summary>
		/// hasMounted marks a fresh mount: only then is auto sync queued and the view shown when
		/// AutoShow is set. View models are rebuilt first so the notifications report the new
		/// state.
		/// </summary>
		internal void NotifyObservers(bool hasMounted) {
			if (Device == null) return;
			UpdateViewModels();
			RaisePropertyChanged(RequiresAuthPropertyName);
			RaisePropertyChanged(IsDeviceMountedPropertyName);
			RaisePropertyChanged(SmallIconPropertyName);
			RaisePropertyChanged(DeviceNamePropertyName);
			if (IsDeviceMounted) {
				if (hasMounted) {
					QueueAutoSync();
					if (device.SyncSettings.AutoShow)
						ShowDeviceView(this, new DeviceViewModelEventArgs(this, false));
				}
			}
		}
		#endregion

		#region Properties
		public bool IsConnectionLost {
			get { return isConnectionLost; }
			set {
				if (isConnectionLost == value) return;
				isConnectionLost = value;
				RaisePropertyChanged("IsConnectionLost");
			}
		}

		internal void InterruptSync() {
			// The details panel is closed even when no sync is running.
			ShowDetails = ExpansionState.Closed;
			if (IsSyncing) {
				SyncVM.EndSync();
			}
		}

		public IDevice Device {
			get {
				return device;
			}
			private set {
				device = value;
				// Assigning null leaves DeviceId and IsDntp at their last values.
				if (device != null) {
					DeviceId = device.Id;
					IsDntp = device.Application == ApplicationProtocol.Airsync;
				}
			}
		}

		public string DeviceId { get; private set; }

		public bool IsDeviceMounted {
			get {
				return Device != null && Device.Present;
			}
		}

		public bool RequiresAuth {
			get {
				// For Airsync a missing device counts as needing auth; for other devices this is
				// always false.
				return IsDntp && (Device == null || !Device.IsAuthenticated);
			}
		}

		public bool ShowOnConnect {
			get {
				return Device != null && Device.SyncSettings.AutoShow;
			}
		}

		public bool IsDntp { get; private set; }

		public SettingType SelectedSettingType {
			get {
				return selectedSettingType;
			}
			set {
				if (selectedSettingType == value) return;
				selectedSettingType = value;
				RaisePropertyChanged(SelectedSyncSettingPropertyName);
				RaisePropertyChanged(UserActionVMPropertyName);
				RaisePropertyChanged(SelectedSettingTypePropertyName);
			}
		}

		public ISettingsViewModel SelectedSyncSetting {
			get {
                // On the Device tab, a running or completed sync shows SyncVM instead of the
                // device settings.
                if (selectedSettingType == SettingType.Device && IsSyncing) return SyncVM;
				if (settings.ContainsKey(selectedSettingType))
					return settings[selectedSettingType];
				// The Device key is always present after UpdateViewModels, as either the
				// placeholder or DeviceSettingsViewModel. For example, Music selected while
				// unmounted falls back to the placeholder.
				return settings[SettingType.Device];
			}
		}

		public AirSyncAuthViewModel AuthViewModel {
			get { return auth; }
		}

		public DragAndDropViewModel DragAndDrop {
			get { return dragAndDrop; }
		}

		public SyncViewModel SyncVM {
			get { return sync; }
			private set {
				// The same instance is ignored; otherwise the old instance is unhooked and cleaned
				// up before the new one is attached.
				if (sync == value) return;

				if (sync != null) {
					sync.SyncDismissed -= OnSyncDismissed;
					sync.SyncStarted -= OnSyncStarted;
					sync.SyncStepSelected -= OnSyncStepSelected;
					sync.SyncConflicts -= OnSyncConflicts;
					sync.Cleanup();
				}
				sync = value;

				if (sync != null) {
					sync.SyncDismissed += OnSyncDismissed;
					sync.SyncStarted += OnSyncStarted;
					sync.SyncStepSelected += OnSyncStepSelected;
					sync.SyncConflicts += OnSyncConflicts;
				}

				if (!isCleanup) {
					RaisePropertyChanged(UserActionVMPropertyName);
					RaisePropertyChanged(IsSyncingPropertyName);
					RaisePropertyChanged("SyncVM");
				}
			}
		}

		private void OnSyncConflicts(object sender, SyncConflictEventArgs e) {
			// Unresolved conflicts select the conflict view and expand it fully; resolved ones
			// close the details.
			if (!e.Resolved) {
				SelectedSyncStep = SyncVM.ConflictVM;
				ShowDetails = ExpansionState.Full;
			}
			else
				ShowDetails = ExpansionState.Closed;
		}

		private void OnSyncStepSelected(object sender, SyncStepEventArgs e) {
			SelectedSyncStep = e.Step;
			ShowDetails = ExpansionState.Drawer;
		}

		public ViewModelBase SelectedSyncStep {
			get {
				return selectedSyncStep;
			}
			private set {
				if (selectedSyncStep == value) return;
				selectedSyncStep = value;
				RaisePropertyChanged(SelectedSyncStepPropertyName);
			}
		}

		public LabeledActionViewModel UserActionVM {
			get {
				// The selected setting's action wins, then SyncVM's; the result is null when
				// neither has one.
				var vm = SelectedSyncSetting.UserAction;
				if (vm != null) return vm;
				if (SyncVM != null) return SyncVM.UserAction;
				return null;
			}
		}

		public bool IsSyncing {
			get {
				// A completed sync still counts as syncing while SyncVM reports IsSyncCompleted.
				return sync != null && (sync.IsSyncInProgress || sync.IsSyncCompleted);
			}
		}

		private void OnSyncStarted(object sender, EventArgs e) {
			// Switching to the Device tab makes SelectedSyncSetting return SyncVM; if already on
			// it the setter would not notify, so notify directly.
			if (SelectedSettingType != SettingType.Device)
				SelectedSettingType = SettingType.Device;
			else RaisePropertyChanged(SelectedSyncSettingPropertyName);
			RaisePropertyChanged(IsSyncingPropertyName);
			SyncCommand.RaiseCanExecuteChanged();
		}

		private void OnSyncDismissed(object sender, EventArgs e) {
			RaisePropertyChanged(SelectedSyncSettingPropertyName);
			RaisePropertyChanged(IsSyncingPropertyName);
			ShowDetails = ExpansionState.Closed;
			// After dismissal, usage is recomputed and settings are reloaded from the device.
			UpdateVolumeUsage();
			LoadSyncSettings();
		}

		private void LoadSyncSettings() {
			ThreadPool.QueueUserWorkItem(state => {
				// The device is captured locally so a concurrent Cleanup nulling Device cannot
				// break the refresh; only Music and Videos are reloaded afterwards.
				var currentDevice = Device;
				if (currentDevice != null) {
					lock (settingsLock) {
						currentDevice.Refresh();
					}
					Post(() => {
						if (Device != null && Device.Present) {
							if (settings.ContainsKey(SettingType.Music)) 
								settings[SettingType.Music].UpdateSyncSettings(Device.SyncSettings);
							if (settings.ContainsKey(SettingType.Videos))
								settings[SettingType.Videos].UpdateSyncSettings(Device.SyncSettings);
						}
					});
				}
			});
		}

		public ObservableCollection<KeyValuePair<string, double>> VolumeUsage {
			get {
				return volumeUsage;
			}
			private set {
				if (volumeUsage == value) return;
				volumeUsage = value;
				RaisePropertyChanged(VolumeUsagePropertyName);
			}
		}

		public long FreeCapacity {
			get { return Device.FreeCapacity; }
		}

		public long TotalCapacity {
			get { return Device.TotalCapacity; }
		}

		public string DeviceName {
			get {
				return Device.Name;
			}
		}

		public bool IsSyncEnabled {
			get {
				// A running sync that is not canceling keeps the command enabled; otherwise
				// SyncVM, a loaded library and at least one category with sync enabled are all
				// needed.
				if (IsSyncing && !sync.IsCanceling) return true;
				if (!IsSyncExecutable) return false;
				foreach (var vm in settings.Values) {
					if (vm.IsSyncEnabled) return true;
				}
				return false;
			}
		}

		public ICommand ShowDeviceViewCommand { get; private set; }
		public ICommand CloseDeviceViewCommand { get; private set; }
		public ICommand SaveSyncSettingsCommand { get; private set; }
		public RelayCommand SyncCommand { get; private set; }
		public ICommand WindowDeactivatedCommand { get; private set; }
		public ICommand DrawerClosedCommand { get; private set; }

		public BitmapSource SmallIcon {
			get {
				if (Device != null)
					smallIcon = Convert(Device.GetSmallIcon());
				return smallIcon;
			}
		}

		public BitmapSource Icon {
			get {
				// Converted once and cached for the lifetime of this instance.
				if (icon == null)
					icon = Convert(Device.GetMediumIcon());
				return icon;
			}
		}

		public bool IsWindowActive {
			get { return isWindowActive; }
			set {
				if (isWindowActive == value) return;
				isWindowActive = value;
				RaisePropertyChanged("IsWindowActive");
			}
		}

		public bool IsWindowVisible {
			get { return isWindowVisible; }
			set {
				if (isWindowVisible == value) return;
				isWindowVisible = value;
				RaisePropertyChanged("IsWindowVisible");
			}
		}

		public ExpansionState ShowDetails {
			get {
				return showDetails;
			}
			set {
				if (showDetails == value) return;
				showDetails = value;
				RaisePropertyChanged(ShowDetailsPropertyName);
			}
		}

		#endregion

		#region Auto Sync
		private void QueueAutoSync() {
			// Queues only when the device is present and auto sync is both configured and allowed
			// by the device.
			if (!IsDeviceMounted) return;
			if (IsAutoSyncRequired()) {
				isQueuedForAutoSync = true;
				ProcessAutoSync();
			}
		}

		private bool IsAutoSyncRequired() {
			return Device.SyncSettings.AutoSync && Device.CanAutoSync();
		}

		private void ProcessAutoSync() {
			if (!IsDeviceMounted) return;
			// Waits for a queued request and a loaded library; both QueueAutoSync and
			// OnLibraryInitialized call this.
			if (!isQueuedForAutoSync || !library.IsInitialized) return;
			if (!Device.ReadOnlyMode) {
            	UpdateDeviceSyncSettings();
				// Conditions are checked again, and nothing starts if SyncExecutor is already
				// running for this device.
				if (IsAutoSyncRequired() && !SyncExecutor.Instance.IsRunning(Device))
					SyncExecutor.Instance.Sync(Device);
			}
			// Cleared even for read-only devices, so a skipped auto sync is not retried later.
			isQueuedForAutoSync = false;
		}
		#endregion

		#region Cleanup

		private bool IsSyncExecutable {
			get { return SyncVM != null && !SyncVM.IsCanceling && library != null && library.IsInitialized; }
		}

		public override void Cleanup() {
			// Set before SyncVM is cleared below so that setter stays silent.
			isCleanup = true;
			if (Device != null) {
				Device.AuthenticationChanged -= OnDeviceAuthenticationChanged;
				Device.NameChanged -= OnDeviceNameChanged;
				Device.SyncCanceled -= OnSyncCancelRequest;
				Device.Refreshed -= OnDeviceMemoryChanged;
				Device = null;
			}
			ClearSettings();
			if (auth != null) {
				auth.Authorized -= OnAuthorized;
				auth.Cleanup();
				auth = null;
			}
			SyncVM = null;
			if (library != null) {
				library.Initialized -= OnLibraryInitialized;
				library.Cleanup();
				library = null;
			}
			base.Cleanup();
		}
		#endregion

		#region Statics
		/// <summary>
		/// Saves the image as PNG into a memory stream and decodes it with OnLoad caching, set
		/// before BeginInit, so the bitmap is fully loaded at EndInit.
		/// </summary>
		private static BitmapSource Convert(Image imageSource) {
			var image = new BitmapImage();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.BeginInit();
			MemoryStream ms = new MemoryStream();
			imageSource.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			ms.Seek(0, System.IO.SeekOrigin.Begin);
			image.StreamSource = ms;
			image.EndInit();
			return image;
		}

		/// <summary>
		/// For example, stats of MusicFound | DrmFound given to a Videos view model produce noSync
		/// true, settingsChanged true and isEjecting false; photo and device view models always get
		/// noSync false.
		/// </summary>
		private static void InitSetting(ISettingsViewModel vm, Solbenex.Repository.LibraryStatistics stats) {
			bool noSync = false, settingsChanged = false, isEjecting = false;
			if (vm.SettingType == SettingType.Music) noSync = (stats & LibraryStatistics.MusicFound) == 0;
			else if (vm.SettingType == SettingType.Videos) noSync = (stats & LibraryStatistics.VideoFound) == 0;
			isEjecting = (stats & (LibraryStatistics.MediaLoadFailure | LibraryStatistics.PlaylistLoadFailure)) > 0;
			settingsChanged = (stats & LibraryStatistics.DrmFound) > 0;
			vm.Init(settingsChanged, noSync, isEjecting);
		}
		#endregion
	}
}
