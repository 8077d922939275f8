/*
 * Backs a view for adding a device by typing its IP address. Init, or an edit of the address
 * through IpAddressChangedCommand, restores the idle message, while CanConnect combines a parse
 * check with the IsConnecting flag. ConnectDeviceCommand parses the address and then calls the
 * device manager on a thread-pool thread. On success it stores the address in user preferences.
 * The outcome goes back through Post, either as an error message via SetError or as the
 * ConnectionResolved event.
 */
using System;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LanviRo.Light.Command;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.ViewModel
{
	public class ConnectDeviceViewModel : DtViewModelBase, IDeviceViewModel
	{
		public const string ID = "C23194BE-0423-4A8C-9EE2-498A49B090B7";

		private const string CanConnectPropertyName = "CanConnect";

		public RelayCommand ConnectDeviceCommand { get; private set; }
		public ICommand IpAddressChangedCommand { get; private set; }
		public ICommand HelpCommand { get; private set; }

		public string DeviceId
		{
			get { return ID; }
		}

		public bool IsDeviceMounted
		{
			get { return false; }
		}

		public string DeviceName
		{
			get { return "Add AirSync device"; }
		}

		public event EventHandler ConnectionResolved = delegate { };

		/// <summary>
		/// Always reports Device, and the setter ignores any assigned value.
		/// </summary>
		public SettingType SelectedSettingType { get { return SettingType.Device; } set { } }
		public bool IsDntp { get { return true; } }
		public bool IsWindowVisible { get; set; }

		public ConnectDeviceViewModel(Dispatcher dispatcher)
			: base(dispatcher)
		{
			ConnectDeviceCommand = new RelayCommand(StartConnect);
			// Editing the address clears a shown error and returns to the idle message; the reset
			// is queued through Post instead of running inline.
			IpAddressChangedCommand = new RelayCommand(() => Post(Reset));
			HelpCommand = new NavigateUrlCommand();
		}

		public void Init(string ipAddress)
		{
			IpAddress = ipAddress;
			Reset();
		}

		private string ipAddress = string.Empty;
		public string IpAddress
		{
			get { return ipAddress; }
			set
			{
				if (ipAddress == value)
					return;

				ipAddress = value;
				// CanConnect depends on the address, so its notification is raised along with
				// IpAddress's own.
				RaisePropertyChanged(CanConnectPropertyName);
				RaisePropertyChanged("IpAddress");
			}
		}

		const string SubTitlePropertyName = "SubTitle";
		private string subTitle;
		public string SubTitle
		{
			get { return subTitle; }
			set
			{
				if (subTitle == value)
					return;

				subTitle = value;
				RaisePropertyChanged(SubTitlePropertyName);
			}
		}

		private bool displayError;
		public bool DisplayError
		{
			get { return displayError; }
			set
			{
				if (displayError == value)
					return;

				displayError = value;
				RaisePropertyChanged("DisplayError");
			}
		}

		private bool isConnecting;
		public bool IsConnecting
		{
			get { return isConnecting; }
			set
			{
				if (isConnecting == value)
					return;

				isConnecting = value;
				RaisePropertyChanged("IsConnecting");
				RaisePropertyChanged(CanConnectPropertyName);
			}
		}

		public bool CanConnect
		{
			// Derived from IsConnecting and the address text, which is why both of those setters
			// raise CanConnect; it is false while an attempt is running.
			get { return !IsConnecting && IsValidIp(); }
		}

		private void Reset()
		{
			SubTitle = Properties.Resources.ConnectAirSyncDeviceMessage;
			DisplayError = false;
			IsConnecting = false;
		}

		public void SetError(string errorMessage)
		{
			DisplayError = true;
			SubTitle = errorMessage;
			IsConnecting = false;
		}
		
		private void StartConnect()
		{
			// Enters the connecting state first, so CanConnect turns false for the attempt;
			// SetError is what turns it back on failure.
			SubTitle = Properties.Resources.ConnectingAirSyncDeviceMessage;
			DisplayError = false;
			IsConnecting = true;

			IPAddress ip = null;
			try
			{
				// Parse throws on malformed text, and the catch reports invalid input and returns
				// before any work is queued.
				ip = IPAddress.Parse(IpAddress);
			}
			catch (Exception)
			{
				SetError(Light.ViewModel.Properties.Resources.ConnectAirSyncInvalidIP);
				return;
			}

			// Start connecting with DNTP protocol
			ThreadPool.QueueUserWorkItem(x =>
			                             	{
			                             		// The parsed address arrives as the work-item state,
			                             		// and the type test guards the cast.
			                             		if (x != null && x is IPAddress)
			                             		{
			                             			bool success = DtModel.Instance.DeviceManager.ConnectDntpDevice((IPAddress)x);
													if (success)
													{
														// Only an address that connected is saved as the
														// last manual connect address, and then it is
														// written out.
														DtModel.Instance.UserPreferences.LastValidManualConnectIP = ((IPAddress)x).ToString();
														DtModel.Instance.UserPreferences.SaveAndNotifyIfDirty();
													}
			                             			
			                             			// The outcome is handed to Post instead of being
			                             			// applied on the worker thread, so SetError and
			                             			// ConnectionResolved run wherever Post schedules
			                             			// them.
			                             			Post(() =>
			                             				{
			                             					if (!success)
			                             					{
			                             						SetError(Light.ViewModel.Properties.Resources.ConnectAirSyncCannotFind);
			                             					}
			                             					else
			                             					{
			                             						ConnectionResolved(this, EventArgs.Empty);
			                             					}
			                             				});
			                             		}
			                             	}, ip);
		}

		private bool IsValidIp()
		{
			IPAddress ip;
			// Runs on each CanConnect read; null or empty text is rejected before parsing.
			return !String.IsNullOrEmpty(IpAddress) && IPAddress.TryParse(IpAddress, out ip);
		}

		BitmapSource icon = null;
		public BitmapSource Icon
		{
			get
			{
				// Loaded from the application's pack resource on first access and cached in icon
				// afterwards.
				if (icon == null)
				{
					var uri = new Uri("pack://application:,,,/LanviRo.Light;component/dtapp.ico");
					icon = BitmapFrame.Create(uri);
				}

				return icon;
			}
		}
	}
}
