/*
 * Tracks portable devices through the Windows Portable Devices COM API, keeping one opened
 * WpdPortableDevice per device id in attachedDevices. The constructor creates the COM device
 * manager, subscribes to arrival and removal notifications from WinDeviceNotification, and wraps
 * OnEvent in a single callback object. Devices enter the dictionary either from GetDevices or from
 * an arrival broadcast whose interface class matches guidDevInterface. Each one is opened, stored
 * and advised with the shared callback. Removal is handled in OnEvent from the device's own WPD
 * removal event, which unadvises the device, drops its entry and raises DeviceRemoved.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using PortableDeviceApiLib;

namespace Solbenex.Components.Device
{

	public class WpdDeviceManager : IDeviceManager, IDisposable
	{
		/// <summary>
		/// Compared with the broadcast header's device type so that only device-interface
		/// broadcasts are reread as the larger interface structure.
		/// </summary>
		private const uint DBT_DEVTYP_DEVICEINTERFACE = 5;
		private bool mDisposed;
		
		/// <summary>
		/// Only arrivals whose interface class GUID equals this value are opened as portable
		/// devices.
		/// </summary>
		private Guid guidDevInterface = new Guid("6ac27878-a6fa-4155-ba85-f98f491d4f33");
		/// <summary>
		/// Assigning through the indexer replaces any entry already stored under the same id
		/// instead of throwing.
		/// </summary>
		private Dictionary<string, WpdPortableDevice> attachedDevices = new Dictionary<string,WpdPortableDevice>();
		
		private PortableDeviceApiLib.PortableDeviceManager comDeviceManager;
		private WinDeviceNotification winDeviceNotification;
		/// <summary>
		/// One callback is shared by every advised device, so OnEvent has to find the device from
		/// the event parameters.
		/// </summary>
		private WpdEventCallback wpdEventCallback;
		
		public WpdDeviceManager() : base() {
			comDeviceManager = new PortableDeviceApiLib.PortableDeviceManager();
			
			winDeviceNotification = WinDeviceNotification.Create();
			winDeviceNotification.DeviceArrived += new WinDeviceNotificationEventHandler(winDeviceNotification_DeviceArrived);
			winDeviceNotification.DeviceRemoved += new WinDeviceNotificationEventHandler(winDeviceNotification_DeviceRemoved);
			
			wpdEventCallback = new WpdEventCallback(new OnWpdEvent(OnEvent));
		}
		
		/// <summary>
		/// The header is read first because its device type decides whether lParam may be
		/// reinterpreted as a device-interface structure. A zero pointer is ignored.
		/// </summary>
		private void winDeviceNotification_DeviceArrived(object sender, IntPtr lParam, IntPtr wParam)
		{
			if (lParam.ToInt64() != 0)
			{
				DEV_BROADCAST_HDR broadcastHdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
				if (broadcastHdr.dbcc_devicetype == DBT_DEVTYP_DEVICEINTERFACE)
				{
					WinDeviceNotification.DEV_BROADCAST_DEVICEINTERFACE broadcastDeviceInterface = (WinDeviceNotification.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(WinDeviceNotification.DEV_BROADCAST_DEVICEINTERFACE));
					if (broadcastDeviceInterface.dbcc_classguid == guidDevInterface) {
						PortableDevice device = new PortableDevice();
						IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
						device.Open(broadcastDeviceInterface.dbcc_name, clientInfo);
						
						WpdPortableDevice dev = new WpdPortableDevice(device, broadcastDeviceInterface.dbcc_name);
						// The device is stored and advised before the event is raised, so handlers
						// and incoming WPD events can already find it.
						attachedDevices[broadcastDeviceInterface.dbcc_name] = dev;
						dev.Advise(wpdEventCallback);
						if (deviceArrived != null) deviceArrived(dev);
					}
				}
			}
		}
		
		private void winDeviceNotification_DeviceRemoved(object sender, IntPtr lParam, IntPtr wParam)
		{	
		}
		
		~WpdDeviceManager()
		{
			Dispose(false);
		}
		
		/// <summary>
		/// Every id returned is opened, stored and advised, so calling this again reopens the
		/// devices and replaces their dictionary entries.
		/// </summary>
		public IEnumerable<IPortableDevice> GetDevices()
		{
			List<IPortableDevice> list = new List<IPortableDevice>();
			
			uint count = 1;
			string deviceIds = null;
			// The first call passes no buffer and is used only to read the number of ids into
			// count.
			comDeviceManager.GetDevices(ref deviceIds, ref count);
			if (count > 0)
			{
				string[] devices = new string[count];
				// The second call fills devices, and the loop then uses the count written back by
				// this call.
				comDeviceManager.GetDevices(ref devices[0], ref count);
				for (int i = 0; i < count; i++) {
					// Create a new device 
					PortableDevice device = new PortableDevice();
					IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
					device.Open(devices[i], clientInfo);
					
					WpdPortableDevice dev = new WpdPortableDevice(device, devices[i]);
					// Here the key is dev.ID, while arrival uses dbcc_name. OnEvent looks entries
					// up by the PnP id in the event, so these must match for a removal to be
					// found.
					attachedDevices[dev.ID] = dev;
					dev.Advise(wpdEventCallback);
					list.Add(dev);
				}
			}
			
			return list;
		}
		
		private DeviceArrivedDelegate deviceArrived;
		public event DeviceArrivedDelegate DeviceArrived
		{
			add { deviceArrived += value; }
			remove { deviceArrived -= value; }
		}
		
		private DeviceRemovedDelegate deviceRemoved;
		public event DeviceRemovedDelegate DeviceRemoved
		{
		    add { deviceRemoved += value; }
		    remove { deviceRemoved -= value; }
		}
		
		// PWPD Event Callback
		public void OnEvent(IPortableDeviceValues pEventParameters)
		{
			// Only the device-removed event id is acted on. All other events are ignored.
			WpdValues deviceValues = new WpdValues(pEventParameters);
			
			Guid guidEvent = deviceValues.GetGuid(WpdTags.WPD_EVENT_PARAMETER_EVENT_ID);
			if (guidEvent == WpdTags.WPD_EVENT_DEVICE_REMOVED) {
				// A missing PnP id falls back to the given default, which is looked up like any
				// other id. Unknown ids are ignored.
				string PNPDeviceId = deviceValues.GetString(WpdTags.WPD_EVENT_PARAMETER_PNP_DEVICE_ID, "");
				if (attachedDevices.ContainsKey(PNPDeviceId)) {
					WpdPortableDevice device = attachedDevices[PNPDeviceId];
					// The device is unadvised before its entry is removed, so it stops delivering
					// events once it is no longer tracked.
					device.Unadvise();
					attachedDevices.Remove(PNPDeviceId);
					
					if (deviceRemoved != null) deviceRemoved(device.ID);
				}
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// Suppressing finalization keeps the finalizer from running the release a second time
			// after an explicit Dispose.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The same cleanup runs from Dispose and from the finalizer, and mDisposed turns later
		/// calls into no-ops. If a release throws, the exception is discarded and mDisposed stays
		/// false, so a later call tries again.
		/// </summary>
		private void Dispose(bool disposing)
		{
			try
			{
				if (this.mDisposed == false)
				{
					winDeviceNotification.Dispose();
					Marshal.ReleaseComObject(comDeviceManager);
					
					this.mDisposed = true;
				}
			}
			catch (Exception )
			{
			}
		}

		#endregion
	}
}
