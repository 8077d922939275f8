/*
 * Exposes one device's sync options and an unpair action to a settings view. Each option property
 * reads and writes device.SyncSettings directly, keeping no copy, and raises its notification only
 * when the value actually changes. The nested UnpairCommandImpl runs deauthentication on a
 * thread-pool thread behind a busy flag. The two FAQ commands open help pages built from a
 * resource base URL, and the remaining ISettingsViewModel members return null or false or do
 * nothing.
 */
using System.Threading;
using System.Windows.Input;
using LanviRo.Light.Command;
using LanviRo.Model.Interfaces;
using GalaSoft.MvvmLight;
using System;
using LanviRo.Light.ViewModel.Properties;

namespace LanviRo.Light.ViewModel
{
	public class DeviceSettingsViewModel : ViewModelBase, ISettingsViewModel
	{
		const string ShowOnConnectPropertyName = "ShowOnConnect";
		const string SyncOnConnectPropertyName = "SyncOnConnect";
		const string OptimizeAudioPropertyName = "OptimizeAudio";
		const string OptimizeVideoPropertyName = "OptimizeVideo";

		private IDevice device;

		public event EventHandler UserActionChanged = delegate { };

		public DeviceSettingsViewModel(IDevice device)
		{
			this.device = device;

			UnpairCommand = new UnpairCommandImpl(device);
			// Each FAQ address is the help base URL with a fixed question suffix appended.
			MusicTranscodeFAQCommand = new NavigateUrlCommand(Resources.HelpBaseUrlQuestion + "021");
			VideoTranscodeFAQCommand = new NavigateUrlCommand(Resources.HelpBaseUrlQuestion + "022");
		}

		public SettingType SettingType
		{
			get { return SettingType.Device; }
		}

		public ICommand UnpairCommand { get; private set; }   
		
		public ICommand MusicTranscodeFAQCommand { get; private set; }
		public ICommand VideoTranscodeFAQCommand { get; private set; }

		public bool CanUnpair
		{
			// Read straight from the device on each access; this class raises no change
			// notification for it.
			get { return device.IsAuthenticated; }
		}

		public class UnpairCommandImpl : ICommand
		{
			private IDevice device;
			/// <summary>
			/// Written on the pool thread and read from CanExecute and Execute, hence volatile.
			/// </summary>
			private volatile bool isUnpairing = false;

			public UnpairCommandImpl(IDevice device)
			{
				this.device = device;
			}

			public bool CanExecute(object parameter)
			{
				return device.IsAuthenticated && !isUnpairing;
			}

			public event EventHandler CanExecuteChanged = delegate { };

			public void Execute(object parameter)
			{
				// A second Execute while unpairing returns at once. The flag is set and
				// CanExecuteChanged is raised before the work is queued, so bound controls disable
				// right away.
				if (isUnpairing)
					return;

				isUnpairing = true;
				CanExecuteChanged(this, EventArgs.Empty);

				ThreadPool.QueueUserWorkItem(x => 
				{
					try
					{
						// Authentication is rechecked on the worker, and the finally block clears
						// the busy flag even if DeAuthenticate throws.
						if (device.IsAuthenticated)
							device.DeAuthenticate();
					}
					finally
					{
						isUnpairing = false;
					}
				});
			}
		}

		public bool ShowOnConnect
		{
			get { return device.SyncSettings.AutoShow; }
			set
			{
				// Comparing with the device value limits writes and notifications to real changes;
				// the other three option setters follow the same pattern.
				if (value == device.SyncSettings.AutoShow)
					return;

				device.SyncSettings.AutoShow = value;
				RaisePropertyChanged(ShowOnConnectPropertyName);
			}
		}

		public bool SyncOnConnect
		{
			get { return device.SyncSettings.AutoSync; }
			set
			{
				if (value == device.SyncSettings.AutoSync)
					return;

				device.SyncSettings.AutoSync = value;
				RaisePropertyChanged(SyncOnConnectPropertyName);
			}
		}

		public bool OptimizeAudio
		{
			get { return device.SyncSettings.TranscodeMusic; }
			set
			{
				if (value == device.SyncSettings.TranscodeMusic)
					return;

				device.SyncSettings.TranscodeMusic = value;
				RaisePropertyChanged(OptimizeAudioPropertyName);
			}
		}

		public bool OptimizeVideo
		{
			get { return device.SyncSettings.TranscodeVideo; }
			set
			{
				if (value == device.SyncSettings.TranscodeVideo)
					return;

				device.SyncSettings.TranscodeVideo = value;
				RaisePropertyChanged(OptimizeVideoPropertyName);
			}
		}

		public ISyncSetting SyncSetting
		{
			get { return null; }
		}

		public ISyncSetting GetUpdatedSettings()
		{
			return null;
		}

		public void UpdateSyncSettings(ISyncSettings settings)
		{
		}

		public void Init(bool hasDrm, bool isEmpty, bool libraryErrors)
		{
		}

		public LabeledActionViewModel UserAction
		{
			get { return null; }
		}

		public bool IsSyncEnabled
		{
			get { return false; }
		}

		public bool ImportEnabled
		{
			get { return false; }
		}
	}
}
