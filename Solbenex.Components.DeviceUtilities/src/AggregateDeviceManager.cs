/*
 * Merges several device managers into one. The constructor subscribes to each inner manager's
 * arrival and removal events, and the private handlers re-raise them to this object's own
 * subscribers. GetDevices wraps one enumerator from every inner manager in a single aggregate
 * sequence. Handler lists change through compare-and-swap loops, so callers on several threads can
 * subscribe and unsubscribe without a lock. Dispose disposes, once, any inner manager that
 * implements IDisposable.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Device;
using System.Threading;
using Solbenex.Components.Common;

namespace Solbenex.Components.DeviceUtilities
{
	public class AggregateDeviceManager : IDeviceManager, IDisposable
	{
		DeviceArrivedDelegate mDeviceArrived;
		DeviceRemovedDelegate mDeviceRemoved;

		IDeviceManager[] mDeviceManagers;
		bool mDisposed;

		public AggregateDeviceManager( IDeviceManager[] deviceManagers )
		{
			// The array is kept by reference and not copied; a null array throws at the foreach.
			mDeviceManagers = deviceManagers;
			foreach ( IDeviceManager deviceManager in mDeviceManagers )
			{
				deviceManager.DeviceArrived += DeviceManager_DeviceArrived;
				deviceManager.DeviceRemoved += DeviceManager_DeviceRemoved;
			}
		}

		~AggregateDeviceManager()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		void Dispose( bool disposing )
		{
			if ( !mDisposed )
			{
				// Inner managers are disposed only on an explicit Dispose call, because during
				// finalization they may already have been finalized.
				if ( disposing )
				{
					IDisposable disposableDeviceManager;

					foreach ( IDeviceManager deviceManager in mDeviceManagers )
					{
						disposableDeviceManager = deviceManager as IDisposable;
						if ( disposableDeviceManager != null )
						{
							disposableDeviceManager.Dispose();
						}
					}
				}

				mDisposed = true;
			}
		}

		#region IDeviceManager

		public IEnumerable<IPortableDevice> GetDevices()
		{
			List < IEnumerator< IPortableDevice >> outerEnumerators = new List< IEnumerator< IPortableDevice >>();

			foreach ( IDeviceManager deviceManager in mDeviceManagers )
			{
				// Each inner manager's enumerator is obtained now, when GetDevices is called, in
				// array order.
				outerEnumerators.Add( deviceManager.GetDevices().GetEnumerator() );
			}

			return new Enumerable< IPortableDevice >( new AggregateEnumerator< IPortableDevice >( outerEnumerators.ToArray() ) );
		}

		public event DeviceArrivedDelegate DeviceArrived
		{
			add
			{
				DeviceArrivedDelegate oldDeviceArrived;
				DeviceArrivedDelegate newDeviceArrived;
				// If another thread swapped in a new list between the read and the exchange, the
				// loop reloads and combines again, so neither racing handler is lost.
				do
				{
					oldDeviceArrived = mDeviceArrived;
					newDeviceArrived = ( DeviceArrivedDelegate )Delegate.Combine( oldDeviceArrived, value );
				}
				while ( Interlocked.CompareExchange<DeviceArrivedDelegate>( ref mDeviceArrived, newDeviceArrived, oldDeviceArrived ) != oldDeviceArrived );
			}
			remove
			{
				DeviceArrivedDelegate oldDeviceArrived;
				DeviceArrivedDelegate newDeviceArrived;
				do
				{
					oldDeviceArrived = mDeviceArrived;
					// Removing the last handler makes Delegate.Remove return null, and the
					// forwarding handler then raises nothing.
					newDeviceArrived = ( DeviceArrivedDelegate )Delegate.Remove( oldDeviceArrived, value );
				}
				while ( Interlocked.CompareExchange<DeviceArrivedDelegate>( ref mDeviceArrived, newDeviceArrived, oldDeviceArrived ) != oldDeviceArrived );
			}
		}

		/// <summary>
		/// Uses the same lock-free update as DeviceArrived.
		/// </summary>
		public event DeviceRemovedDelegate DeviceRemoved
		{
			add
			{
				DeviceRemovedDelegate oldDeviceRemoved;
				DeviceRemovedDelegate newDeviceRemoved;
				do
				{
					oldDeviceRemoved = mDeviceRemoved;
					newDeviceRemoved = ( DeviceRemovedDelegate )Delegate.Combine( oldDeviceRemoved, value );
				}
				while ( Interlocked.CompareExchange<DeviceRemovedDelegate>( ref mDeviceRemoved, newDeviceRemoved, oldDeviceRemoved ) != oldDeviceRemoved );
			}
			remove
			{
				DeviceRemovedDelegate oldDeviceRemoved;
				DeviceRemovedDelegate newDeviceRemoved;
				do
				{
					oldDeviceRemoved = mDeviceRemoved;
					newDeviceRemoved = ( DeviceRemovedDelegate )Delegate.Remove( oldDeviceRemoved, value );
				}
				while ( Interlocked.CompareExchange<DeviceRemovedDelegate>( ref mDeviceRemoved, newDeviceRemoved, oldDeviceRemoved ) != oldDeviceRemoved );
			}
		}

		void DeviceManager_DeviceArrived( IPortableDevice device )
		{
			// With no subscribers, the inner manager's event is dropped.
			if ( mDeviceArrived != null )
			{
				mDeviceArrived( device );
			}
		}

		void DeviceManager_DeviceRemoved( string deviceID )
		{
			if ( mDeviceRemoved != null )
			{
				mDeviceRemoved( deviceID );
			}
		}

		#endregion
	}
}
