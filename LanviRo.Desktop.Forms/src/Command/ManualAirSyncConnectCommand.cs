/*
 * Turns a typed address, optionally with a :port suffix, into an IPAddress and asks the device
 * model to connect to it, exposing the outcome through Success and ErrorMessage. A parse failure
 * sets an invalid-address message and skips connecting; a failed connection sets a not-found
 * message.
 */
using System;
using System.Net;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Command
{
	public class ManualAirSyncConnectCommand : CancelableCommandBase
	{
		public string DeviceIP { get; private set; }
		public bool Success { get; private set; }
		public string ErrorMessage { get; private set; }

		public ManualAirSyncConnectCommand(string deviceIP)
		{
			DeviceIP = deviceIP;
		}

		protected override void ExecuteCommand()
		{
			short port = 0;

			IPAddress deviceIP = null;
			try
			{
				int colonPos = DeviceIP.LastIndexOf(':');
				if ( colonPos >= 0 )
				{
					port = short.Parse(DeviceIP.Substring(colonPos + 1));
					DeviceIP = DeviceIP.Substring(0, colonPos);
				}

				deviceIP = IPAddress.Parse(DeviceIP);
			}
			catch ( Exception )
			{
				ErrorMessage = "Invalid IP address.";
			}

			if ( deviceIP != null )
			{
				// Port 0, from no suffix or an explicit :0, uses the overload without a port.
				if ( port == 0 )
					Success = DTInject.Kernel.Get<IDeviceModel>().ConnectDntpDevice(deviceIP);
				else
					Success = DTInject.Kernel.Get<IDeviceModel>().ConnectDntpDevice(deviceIP, port);

				if ( !Success )
					ErrorMessage = "Could not find device.";
			}
		}
	}
}
