/*
 * Carries the details of a device notification as event data. Each constructor fills only its own
 * set of properties and leaves the others null or default. All properties can be set only during
 * construction.
 */
using System;
using Solbenex.Components.Device;
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
	/// <summary>
	/// Wrapper class for device notifications
	/// </summary>
	public class DeviceInfoEventArgs : EventArgs
	{
		
		public IPortableDevice Device
		{
			get;
			private set;
		}
		public string DeviceName
		{
			get;
			private set;
		}
		public string DeviceSerialNumber
		{
			get;
			private set;
		}
		public DeviceStatus DeviceStatus
		{
			get;
			private set;
		}
		public string DeviceId
		{
			get;
			private set;
		}
		public ApplicationProtocol Protocol
		{
			get;
			private set;
		}
		/// <summary>
		/// Device, DeviceId and Protocol stay null, and DeviceStatus keeps its default value.
		/// </summary>
		public DeviceInfoEventArgs(string deviceName, string deviceSerialNumber)
		{
			this.DeviceName = deviceName;
			this.DeviceSerialNumber = deviceSerialNumber;
		}
		
		/// <summary>
		/// Runs the two-argument constructor first, then adds the status.
		/// </summary>
		public DeviceInfoEventArgs(string deviceName, string deviceSerialNumber, DeviceStatus status):this(deviceName, deviceSerialNumber)
		{	
			this.DeviceStatus = status;
		}
			
		/// <summary>
		/// Copies the name and serial number from the device, so a null device throws here.
		/// </summary>
		public DeviceInfoEventArgs(IPortableDevice device)
		{
			DeviceName = device.Name;
			DeviceSerialNumber = device.SerialNumber;
			Device = device;
		}
		
		/// <summary>
		/// Leaves the name, serial number and Device null, so VolumeId returns null.
		/// </summary>
		public DeviceInfoEventArgs(string deviceId, ApplicationProtocol protocol)
		{
			DeviceId = deviceId;
			Protocol = protocol;
		}
		
		public string VolumeId
		{
			get 
			{ 
				// Returns null whenever Device is not a DntpDevice, including when no device was
				// given.
				return (Device is DntpDevice)? ((DntpDevice)Device).VolumeId : null;
			}
		}
	}
	

}
