using System;
using System.Windows.Threading;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Light.Command
{
	/// <summary>
	/// Starts a network scan for AirSync devices; found devices arrive through the device model's
	/// events. It cannot run while a scan is in progress.
	/// </summary>
	public class ScanForDevicesCommand : DtBaseCommand
	{
		private readonly IDeviceModel deviceModel;

		public ScanForDevicesCommand(Dispatcher dispatcher) : base(dispatcher)
		{
			deviceModel = DtModel.Instance.DeviceManager;
			deviceModel.DntpScanStarted += (sender, e) => FireCanExecuteChanged();
			deviceModel.DntpScanStopped += (sender, e) => FireCanExecuteChanged();
		}

		public override bool CanExecute(object parameter)
		{
			return !deviceModel.IsScanInProgress;
		}

		public override void Execute(object parameter)
		{
			if (CanExecute(parameter))
			{
				deviceModel.StartScanForDntpDevices();
			}
		}
	}
}
