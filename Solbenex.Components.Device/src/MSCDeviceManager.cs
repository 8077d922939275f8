/*
 * Tracks mass-storage drives and raises DeviceArrived and DeviceRemoved with device IDs, keeping a
 * map from drive letter (first two characters upper-cased, e.g. "E:") to device ID. When
 * DriveDetector.Create returns a detector, the constructor subscribes to its events and to the
 * static DeviceWatcher events. GetDevices fills the map from MSCDeviceEnumerator and, on its first
 * call with monitoring on, registers every portable drive with DeviceWatcher. Arrivals record the
 * ID and start watching the drive. Removals from either source look the ID up in the map before
 * raising DeviceRemoved. Dispose(true) drops all four subscriptions.
 */
#region # using statements #

using System;
using System.Collections.Generic;
using System.Management;
using System.Threading;
using Solbenex.Components.Common;
using System.IO;
using System.Configuration;

#endregion

namespace Solbenex.Components.Device {

    #region # class MSCDeviceManager #

    public class MSCDeviceManager : IDeviceManager, IDisposable {

	#region # fields #

	/// <summary>
	/// Set on the first GetDevices call made with monitoring enabled, so the portable-drive
	/// registration pass runs at most once per instance.
	/// </summary>
	private bool drivesInitialized = false;
	private DriveDetector driveDetector;
        private bool mDisposed;

        /// <summary>
        /// Stays true unless the EnableDeviceMonitoring app setting reads "false" in any letter
        /// case; when false, no drive is handed to DeviceWatcher.
        /// </summary>
        private bool deviceMonitoringEnabled = true;

        /// <summary>
        /// Keys come from NormalizeDriveLetter, such as "E:". Arrivals overwrite entries, and
        /// removal handlers only read them, so a letter keeps its last ID until a later arrival
        /// replaces it.
        /// </summary>
        private readonly Dictionary<string, string> driveToIdMap = new Dictionary<string, string>();

		#endregion

		#region # constructor + destructor #

		/// <summary>
		/// The config read and every subscription happen only when a detector was created.
		/// DeviceWatcher events are static, so all instances subscribe to the same source.
		/// </summary>
		public MSCDeviceManager() {
            driveDetector = DriveDetector.Create();
		    if (driveDetector != null) {
                driveDetector.DeviceArrived += driveDetector_DeviceArrived;
                driveDetector.DeviceRemoved += driveDetector_DeviceRemoved;

                string s = ConfigurationManager.AppSettings["EnableDeviceMonitoring"];
                if (!string.IsNullOrEmpty(s) && (s.ToUpperInvariant() == "FALSE")) {
                    deviceMonitoringEnabled = false;
                }

                DeviceWatcher.DeviceAdded += DeviceWatcherDeviceAdded;
                DeviceWatcher.DeviceRemoved += DeviceWatcherDeviceRemoved;
		    }
        }

        /// <summary>
        /// Passes false, so the finalizer never unsubscribes. While the static DeviceWatcher events
        /// hold delegates to this instance, it stays reachable until Dispose removes them.
        /// </summary>
        ~MSCDeviceManager() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path unsubscribes from DeviceWatcher and the detector. Any
        /// exception is swallowed and the instance is marked disposed either way.
        /// </summary>
        private void Dispose(bool disposing) {
            try {
                // A second Dispose call skips ShutdownWatchers, so handlers are removed only once.
                if (!mDisposed) {
                    if (disposing) {
                        ShutdownWatchers();
                    }
                }
                mDisposed = true;
            } catch (Exception) {
            }
        }

		#endregion

		#region # public methods #

		#region # IDeviceManager Members #

		/// <summary>
		/// Walks the enumerator once to record each MSCDevice's drive and ID, then resets it and
		/// returns the same enumerator wrapped. Items that are not MSCDevice still reach the caller
		/// but are not mapped.
		/// </summary>
		public IEnumerable<IPortableDevice> GetDevices() {
		    var it = new MSCDeviceEnumerator();
		    while (it.MoveNext()) {
                var device = it.Current as MSCDevice;
                if (device != null) {
                    string driveLetter = NormalizeDriveLetter(device.Drive);

                    // A letter seen with a different ID is logged and then overwritten, so the
                    // last device listed for a letter wins.
                    if (driveToIdMap.ContainsKey(driveLetter) && driveToIdMap[driveLetter] != device.ID) {
                        ErrorLog.Default.WriteMessage("replacing drive to id map value for drive: " + driveLetter + " with " + device.ID + " from " + driveToIdMap[driveLetter]);
                    }
                    driveToIdMap[driveLetter] = device.ID;
                }
		    }
            // Without the reset, the returned Enumerable would start past the last device and
            // yield nothing.
            it.Reset();
            
            if (!drivesInitialized && deviceMonitoringEnabled) {
			    drivesInitialized = true;
                // need to get all of the removable devices and monitor them for suprise removal.
                List<MSCDevice> portableDevices = MSCDevice.GetPortableDevices();
                foreach (MSCDevice device in portableDevices) {
                    string driveLetter = NormalizeDriveLetter(device.Drive);
                    // A portable drive the enumerator did not list is still monitored; only the
                    // log records the mismatch.
                    if (!driveToIdMap.ContainsKey(driveLetter)) {
                        ErrorLog.Default.WriteMessage("unknown portable device: " + device.Drive);
                    }
                    MonitorDevice(driveLetter, true);
                }
			}

            return new Enumerable<IPortableDevice>(it);
        }

        /// <summary>
        /// Looks the device up by instance ID directly; the drive map is neither read nor updated.
        /// </summary>
        public IPortableDevice GetDeviceByID(string deviceID) {
			return MSCDevice.GetDeviceByInstanceId(deviceID);
        }

        public event DeviceArrivedDelegate DeviceArrived;

        public event DeviceRemovedDelegate DeviceRemoved;

        #endregion

		#endregion

		#region # public properties #

		public string ID {
            get {
                return sID;
            }
        }

        /// <summary>
        /// Returns the same constant as the instance ID property.
        /// </summary>
        public static string sID {
            get {
                return "MSC";
            }
        }

        #endregion

        #region # private methods #

        /// <summary>
        /// Stops watching the drive and raises DeviceRemoved synchronously with the mapped ID. A
        /// letter missing from the map is only logged, and no event is raised.
        /// </summary>
        private void driveDetector_DeviceRemoved(object source, DriveDetectorEventArgs e) {
            ErrorLog.Default.WriteMessage(">>>> Detected Device Removal: " + NormalizeDriveLetter(e.Drive));
	        string driveLetter = NormalizeDriveLetter(e.Drive);
	        RemoveDeviceWatcher(driveLetter);
	        string idToRemove;
            bool removed = driveToIdMap.TryGetValue(driveLetter, out idToRemove);
	        if (removed) {
	            if (DeviceRemoved != null && idToRemove != null) {
	                DeviceRemoved(idToRemove);	
	            }
            } else {
	            ErrorLog.Default.WriteMessage("Unknown Device Removed From Watcher: " + driveLetter);
	        }
            RemoveDeviceWatcher(driveLetter);
	    }

        /// <summary>
        /// Nothing happens unless DeviceArrived has a subscriber: the map is not updated and the
        /// drive is not monitored.
        /// </summary>
        private void driveDetector_DeviceArrived(object source, DriveDetectorEventArgs e) {
            ErrorLog.Default.WriteMessage(">>>> Detected Device Arrival: " + NormalizeDriveLetter(e.Drive));
            
            if (DeviceArrived != null) {
                try {
                    DriveInfo driveInfo = null;
                    // The using block limits the error-mode change to building the DriveInfo.
                    using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {                
                        driveInfo = new DriveInfo(e.Drive);
                    }
                    if (MSCDevice.IsPortable(driveInfo)) {
                        bool wasIndexed = false;
                        bool isReady;
                        using (new ChangeErrorMode(ErrorModes.FailCriticalErrors)) {
                            isReady = driveInfo.IsReady;
                        }
                        // A drive that is not ready gets no map entry and no event, but it is
                        // still passed to MonitorDevice with ready false.
                        if (isReady) {
                            var device = MSCDevice.GetDevice(e.Drive);
                            if (device != null) {
                                string driveLetter = NormalizeDriveLetter(device.Drive);
                                if (driveToIdMap.ContainsKey(driveLetter) && driveToIdMap[driveLetter] != device.ID) {
                                    ErrorLog.Default.WriteMessage("replacing value in drive to id map for: " + driveLetter + " with value: " + device.ID + " from: " + driveToIdMap[driveLetter]);
                                }
                                driveToIdMap[driveLetter] = device.ID;
                                // Each arrival starts its own thread with the device as the start
                                // argument, so subscribers do not run inside the detector's
                                // callback.
                                new Thread(p => DeviceArrived((IPortableDevice)p)).Start(device);
                                wasIndexed = true;
                            }
                        } 
                        string normalizedDriveLetter = NormalizeDriveLetter(e.Drive);
                        if (deviceMonitoringEnabled) {
                            MonitorDevice(normalizedDriveLetter, wasIndexed);
                        }
                    }
                } catch (ArgumentException argEx) {
                    // An ArgumentException, for example from DriveInfo given an unusable drive
                    // string, is logged and swallowed.
                    ErrorLog.Default.WriteError(argEx, "driveDetector_DeviceArrived");
                }
            }
        }

        private static void MonitorDevice(string drive, bool ready) {
            ErrorLog.Default.WriteMessage("MSCDeviceManager.MonitorDevice(): Attempting to monitor: " + drive + " ready:" + ready);            
            DeviceWatcher.Add(NormalizeDriveLetter(drive), ready);            
        }

        private static void RemoveDeviceWatcher(string drive) {
            DeviceWatcher.Remove(NormalizeDriveLetter(drive));
        }

        /// <summary>
        /// Propagate decides whether DeviceRemoved is raised, and StopWatching decides whether the
        /// watcher entry is dropped. For an unmapped drive, TryGetValue leaves id null, so no event
        /// is raised.
        /// </summary>
        private void DeviceWatcherDeviceRemoved(DeviceWatcherEventArgs e) {
            string id;
            string driveLetter = NormalizeDriveLetter(e.DriveLetter);
            if (!driveToIdMap.TryGetValue(driveLetter, out id)) {
                ErrorLog.Default.WriteMessage("Unknown device removed from watcher: " + driveLetter);
            }
            if (DeviceRemoved != null && e.Propagate && id != null) {
                DeviceRemoved(id);
            }
            if (e.StopWatching) {
                RemoveDeviceWatcher(driveLetter);
            }
        }

        /// <summary>
        /// Unlike the detector path, this raises DeviceArrived synchronously and does not log a
        /// replaced ID. The key comes from DriveInfo.Name, e.g. "E:\" becomes "E:".
        /// </summary>
        private void DeviceWatcherDeviceAdded(DeviceWatcherEventArgs e) {
            if (DeviceArrived != null) {
                MSCDevice device = MSCDevice.GetDevice(e.DriveLetter);
                if (device != null) {
                    DriveInfo driveInfo = new DriveInfo(device.Drive);
                    string driveLetter = NormalizeDriveLetter(driveInfo.Name.ToUpper());
                    driveToIdMap[driveLetter] = device.ID;
                    DeviceArrived(device);
                }
            }
        }

        private void ShutdownWatchers() {
            DeviceWatcher.DeviceAdded -= DeviceWatcherDeviceAdded;
            DeviceWatcher.DeviceRemoved -= DeviceWatcherDeviceRemoved;
            // The detector keeps watching after this manager is gone, so a disposed manager would
            // still announce every drive that comes later.
            driveDetector.DeviceArrived -= driveDetector_DeviceArrived;
            driveDetector.DeviceRemoved -= driveDetector_DeviceRemoved;
        }

	    /// <summary>
	    /// Takes the first two characters, so "e:\" gives "E:". A string shorter than two
	    /// characters makes Substring throw.
	    /// </summary>
	    private static string NormalizeDriveLetter(string drive) {
	        return drive.Substring(0, 2).ToUpper();
	    }

	    #endregion
    }

	#endregion
}
