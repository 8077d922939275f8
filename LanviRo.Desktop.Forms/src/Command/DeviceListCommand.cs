/*
 * Loads the devices currently connected through the assigned device model, logging how long the
 * load takes, and publishes the resulting list in Devices; DeviceModel must be set before the
 * command runs.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Command
{
	internal class DeviceListCommand : CancelableCommandBase, IDeviceListCommand
	{
		#region IDeviceListCommand Members

		public IDeviceModel DeviceModel { get; set; }
		public IEnumerable<IDevice> Devices { get; set; }

		protected override void ExecuteCommand()
		{
            using (new TimeLogger("Loading connected devices"))
            {
                DeviceModel.LoadConnectedDevices();
                Devices = DeviceModel.ConnectedDevices;
            }
		}
		#endregion
	}
}
