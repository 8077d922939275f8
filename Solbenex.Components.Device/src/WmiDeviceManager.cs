/*
 * Wraps another device manager and adds WMI tracking of a fixed set of USB phones on top of it.
 * The constructor routes the delegate's events through its own handlers, seeds attachedDevices
 * from the Win32_USBControllerDevice instances already present, and then starts two WMI watchers
 * for creation and deletion of those instances. A USB device becomes a WmiDevice only if its
 * VID/PID pair passes one of the five checks. Any delegate device with the same ID is attached to
 * that entry as DelegateDevice instead of being reported on its own. Dispose stops and releases
 * both watchers, and disposes the delegate only when called explicitly.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;

namespace Solbenex.Components.Device
{
	public class WmiDeviceManager: IDeviceManager, IDisposable
	{
		public WmiDeviceManager( IDeviceManager delegateDeviceManager )
		{
			this.delegateDeviceManager = delegateDeviceManager;
			
			// Delegate events go through the handlers below, which either bind the device to a
			// matching WMI entry or pass the event on unchanged.
			delegateDeviceManager.DeviceArrived += new DeviceArrivedDelegate( delegateDeviceManager_DeviceArrived );
			delegateDeviceManager.DeviceRemoved += new DeviceRemovedDelegate( delegateDeviceManager_DeviceRemoved );
			
			// Pick up the device information that's already been set-up.
			ManagementObjectSearcher searcher = new ManagementObjectSearcher( "SELECT * FROM Win32_USBControllerDevice" );
			// Each association yields at most one supported WmiDevice, and a delegate device with
			// the same ID is bound to it right away.
			foreach( ManagementObject mo in searcher.Get() )
			{
				WmiDevice device = CreateDevice( mo );
				if ( device != null )
				{
					attachedDevices[device.ID] = device;
					IPortableDevice portableDevice = FindMatchingDelegateDevice( device );
					if ( portableDevice != null )
					{
						device.DelegateDevice = portableDevice;
					}
				}
			}
			
			// Attach a device watcher for new devices being attached.
			ManagementScope addScope = new ManagementScope( @"root\CIMV2" );
			addScope.Options.EnablePrivileges = true;
			
			WqlEventQuery addQuery = new WqlEventQuery();
			addQuery.EventClassName = "__InstanceCreationEvent";
			// With a WITHIN interval, WMI polls for instance changes, so arrival and removal
			// events can lag the real change by up to three seconds.
			addQuery.WithinInterval = new TimeSpan( 0, 0, 3 );
			addQuery.Condition = @"TargetInstance ISA 'Win32_USBControllerDevice'";

			addedWatcher = new ManagementEventWatcher( addScope, addQuery );
			addedWatcher.EventArrived += new EventArrivedEventHandler( watcher_DeviceAdded );
			addedWatcher.Start();

			// Attach a device watcher for when devices are removed.
			ManagementScope removeScope = new ManagementScope( @"root\CIMV2" );
			removeScope.Options.EnablePrivileges = true;
			
			WqlEventQuery removeQuery = new WqlEventQuery();
			removeQuery.EventClassName = "__InstanceDeletionEvent";
			removeQuery.WithinInterval = new TimeSpan( 0, 0, 3 );
			removeQuery.Condition = @"TargetInstance ISA 'Win32_USBControllerDevice'";

			removedWatcher = new ManagementEventWatcher( removeScope, removeQuery );
			removedWatcher.EventArrived += new EventArrivedEventHandler( watcher_DeviceRemoved );
			removedWatcher.Start();
		}
		
		/// <summary>
		/// WMI entries are added first, then only those delegate devices whose ID has no WMI entry,
		/// so a device known to both sources appears once, as its WmiDevice.
		/// </summary>
		public IEnumerable<IPortableDevice> GetDevices()
		{
			// Only report devices that are supported. We only have WMI device references for supported
			// devices.
			List<IPortableDevice> devices = new List<IPortableDevice>();
			lock ( attachedDevices )
			{
				foreach( WmiDevice wmiDevice in attachedDevices.Values )
				{
					devices.Add( wmiDevice );
				}
			}

			// Add all the devices that are available.
			foreach( IPortableDevice device in delegateDeviceManager.GetDevices() )
			{
				WmiDevice wmiDevice = FindMatchingWmiDevice( device.ID );
				if ( wmiDevice == null )
				{
					devices.Add( device );
				}
			}
			
			return devices;
		}
		public event DeviceArrivedDelegate DeviceArrived;
		public event DeviceRemovedDelegate DeviceRemoved;
		
		/// <summary>
		/// A matching WMI entry is only given the delegate device and no event is raised, because
		/// that WmiDevice is already reported by this manager.
		/// </summary>
		private void delegateDeviceManager_DeviceArrived( IPortableDevice device )
		{
			WmiDevice wmiDevice = FindMatchingWmiDevice( device.ID );
			if ( wmiDevice != null )
			{
				wmiDevice.DelegateDevice = device;
			}
			else if ( DeviceArrived != null )
			{
				DeviceArrived( device );
			}
		}
		/// <summary>
		/// On a match only the binding is cleared and the WMI entry stays; its removal is reported
		/// by watcher_DeviceRemoved instead.
		/// </summary>
		private void delegateDeviceManager_DeviceRemoved( string deviceID )
		{
			WmiDevice device = FindMatchingWmiDevice( deviceID );
			if ( device != null )
			{
				device.DelegateDevice = null;
				return;
			}
		
			if ( DeviceRemoved != null )
			{
				DeviceRemoved( deviceID );
			}
		}
		
		private IPortableDevice FindMatchingDelegateDevice( WmiDevice wmiDevice )
		{
			IPortableDevice delegateDevice = null;
			foreach( IPortableDevice portableDevice in delegateDeviceManager.GetDevices() )
			{
				if ( portableDevice.ID.Equals( wmiDevice.ID ) )
				{
					delegateDevice = portableDevice;
					break;
				}
			}
			
			return delegateDevice;
		}
		
		/// <summary>
		/// A null ID returns null, since Dictionary.TryGetValue throws on a null key.
		/// </summary>
		private WmiDevice FindMatchingWmiDevice( string deviceId )
		{
			WmiDevice wmidevice = null;
			if ( deviceId != null )
			{
				lock ( attachedDevices )
				{
					attachedDevices.TryGetValue( deviceId, out wmidevice );
				}
			}

			return wmidevice;
		}
		
		~WmiDeviceManager()
		{
			Dispose( false );
		}	
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		/// <summary>
		/// The disposed flag makes repeat calls no-ops. The delegate is disposed only when
		/// disposing is true, following the finalizer pattern. Any exception is swallowed and
		/// leaves disposed false, so a later call starts again from the first step.
		/// </summary>
		void Dispose( bool disposing )
		{
			try
			{
				if ( !disposed )
				{
					// Stop the watchers.
					addedWatcher.Stop();
					removedWatcher.Stop();
					
					// Unbind the events.
					addedWatcher.EventArrived -= new EventArrivedEventHandler( watcher_DeviceAdded );
					removedWatcher.EventArrived -= new EventArrivedEventHandler( watcher_DeviceRemoved );
					
					// Release all the resources.
					addedWatcher.Dispose();
					removedWatcher.Dispose();
					
					if ( disposing )
					{
						if ( delegateDeviceManager is IDisposable )
						{
							((IDisposable)delegateDeviceManager).Dispose();
						}
					}
					
					disposed = true;
				}
			}
			catch( Exception )
			{
			}
		}
		
		/// <summary>
		/// The device is stored and announced only if CreateDevice accepts it and DeviceArrived has
		/// a subscriber; the event is raised outside the lock.
		/// </summary>
		private void watcher_DeviceAdded( object sender, EventArrivedEventArgs e )
		{
			WmiDevice device = CreateDevice( GetManagementBaseObject( e ) );
			if ( device != null && DeviceArrived != null )
			{
				lock ( attachedDevices )
				{
					attachedDevices[ device.ID ] = device;
				}
				DeviceArrived( device );
			}
		}
		/// <summary>
		/// Removal is announced only for IDs that were tracked and only when DeviceRemoved has a
		/// subscriber, so deletions of unsupported devices are dropped.
		/// </summary>
		private void watcher_DeviceRemoved( object sender, EventArrivedEventArgs e ) 
		{
			string deviceId = GetDeviceId( e );
			if ( deviceId != null && DeviceRemoved != null )
			{
				bool removed;
				lock ( attachedDevices )
				{
					removed = attachedDevices.Remove( deviceId );
				}
				if ( removed )
				{
					DeviceRemoved( deviceId );
				}
			}
		}

		private WmiDevice CreateDevice( ManagementBaseObject mbo )
		{
			WmiDevice device = null;
			
			string deviceId = GetDeviceId( mbo );
			// Example: for "USB\VID_0BB4&PID_0C01\x", Substring(4) starts with
			// "VID_0BB4&PID_0C01", so vid is "0BB4" and pid is "0C01". Upper-casing lets lowercase
			// hex in the ID still equal the constants below.
			if ( deviceId != null && deviceId.StartsWith( @"USB\" ) )
			{
				Regex regex = new Regex( @"^VID_([A-Fa-f0-9]+)&PID_([A-Fa-f0-9]+).*" );
				Match match = regex.Match( deviceId.Substring( 4 ) );
				if ( match.Success && match.Groups.Count == 3 )
				{
					string vid = match.Groups[1].Value.ToUpper();
					string pid = match.Groups[2].Value.ToUpper();

					if ( IsMyTouch( vid, pid ) ||
						 IsCliq( vid, pid ) ||
						 IsBehold( vid, pid ) ||
						 IsMyTouch4G( vid, pid ) ||
						 IsHawk( vid, pid ) )
					{
						device = new WmiDevice( deviceId, vid, pid );
					}
				}
			}
			
			return device;
		}

		private static bool IsHawk( string vid, string pid ) { return ( vid == "04E8" && pid == "681D" ); }
		private static bool IsMyTouch( string vid, string pid ) { return ( vid == "0BB4" && pid == "0C01" ); }
		private static bool IsMyTouch4G( string vid, string pid ) { return ( vid == "0BB4" && pid == "0FF9" ); }
		private static bool IsCliq( string vid, string pid ) { return ( vid == "22B8" && pid == "2D67" ); }
		private static bool IsBehold( string vid, string pid ) { return ( vid == "04E8" && pid == "6603" ); }

		private string GetDeviceId( EventArrivedEventArgs e )
		{
			return GetDeviceId( GetManagementBaseObject( e ) );
		}
		/// <summary>
		/// Dependent holds a WMI object path. For a value ending
		/// Win32_PnPEntity.DeviceID="USB\\VID_..\\x", splitting on '=' gives two parts, and
		/// trimming the quotes and collapsing the doubled backslashes gives USB\VID_..\x. A path
		/// with no such root, or with more than one '=', yields null.
		/// </summary>
		private string GetDeviceId( ManagementBaseObject mbo )
		{
			string deviceId = null;

			if ( mbo != null )
			{
				PropertyData pdOfDevice = mbo.Properties[ "Dependent" ];
				
				Console.WriteLine( "WmiDeviceManager: " + mbo.Properties );

				// Strip the path information we don't need.
				if ( pdOfDevice != null )
				{
					string root = @"Win32_PnPEntity.DeviceID";
					string dependentID = pdOfDevice.Value.ToString();
					if ( dependentID.Contains( root ) )
					{
						string[] parts = dependentID.Split( new char[]{ '=' } );
						if ( parts.Length == 2 )
						{
							deviceId = parts[1].Trim( new char[]{ '"' } ).Replace( @"\\", @"\" );
						}
					}
				}
			}
			
			return deviceId;
		}
		/// <summary>
		/// Returns the first event property that holds an embedded object; for the creation and
		/// deletion events queried here that is the target instance. Returns null if there is none.
		/// </summary>
		private ManagementBaseObject GetManagementBaseObject( EventArrivedEventArgs e )
		{
			ManagementBaseObject mbo = null;

			foreach( PropertyData pd in e.NewEvent.Properties )
			{
				if ( pd.Value is ManagementBaseObject )
				{
					mbo = pd.Value as ManagementBaseObject;
					break;
				}
			}
			
			return mbo;
		}

		private bool disposed;
		private ManagementEventWatcher addedWatcher;
		private ManagementEventWatcher removedWatcher;
		private IDeviceManager delegateDeviceManager;
		/// <summary>
		/// Keyed by the ID from GetDeviceId and holds only supported devices; it is shared with the
		/// watcher callbacks, hence the locks around its use.
		/// </summary>
		private Dictionary<string, WmiDevice> attachedDevices = new Dictionary<string, WmiDevice>( );
	}
}
