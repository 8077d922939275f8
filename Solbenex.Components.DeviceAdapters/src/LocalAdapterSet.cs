using System;
using System.Collections.Generic;
using System.Collections.ObjectModel; 
using System.IO;
using System.Text.RegularExpressions;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceUtilities;
using Solbenex.Components.Common;

namespace Solbenex.Components.DeviceAdapters {

    internal class Adaptercollection : KeyedCollection<String, Adapter> {
        protected override string GetKeyForItem(Adapter item) {
            // Keyed by Guid, so a second file with a guid that is already loaded makes Add throw;
            // that file is logged and skipped.
            return item.Guid;
        }
    }
    /// <summary>
    /// Provides a storage location for adapters.
    /// Adapters are loaded using the AdapterSerializer class.
    /// </summary>
    public sealed class LocalAdapterSet : IAdapterSet {

        private static readonly object padlock = new object();

        #region singleton        

        private const String defaultAdapterGuid = "abe6aa53-1e79-480c-9e75-335ea590239d";
        private static LocalAdapterSet instance;

        /// <summary>
        /// Gets the instance of this class.
        /// Calls Reload the first time it is accessed.
        /// </summary>
        public static IAdapterSet Instance {
            get {
                // Construction runs Reload under the same lock; the lock can be taken again
                // because Monitor locks are reentrant.
                lock (padlock) {
                    if (instance == null) {
                        instance = new LocalAdapterSet();
                    }
                    return instance;
                }
            }
        }
        #endregion

        private readonly Adaptercollection adaptercollection = new Adaptercollection();
                
        private LocalAdapterSet() {
            Reload();
        }

        /// <summary>
        /// Reloads the list of adapters from the adapters folder.
        /// </summary>
        public void Reload() {
            lock (padlock) {
                adaptercollection.Clear();

                String directory = CommonFunctions.GetAdaptersPath();
                // A missing adapters folder makes GetFiles throw, and that error is not caught
                // here.
                foreach (String fileName in Directory.GetFiles(directory)) {
                    try {
                        // A file that disappears returns null, and adding null throws on the key
                        // lookup; it is logged like a bad file.
                        adaptercollection.Add(GetFromFilePath(fileName));
                    } catch (Exception exception) {
                        ErrorLog.Default.WriteError(exception, "LocalAdapterSet() -- error loading adapter: " + fileName);
                    }
                }
            }                       			
        }
                
        /// <summary>
        /// Returns the adapter represented by the specified GUID, or null if no adapter is found.
        /// </summary>
        public Adapter Get(String adapterGuid) {
            lock (padlock) {
                return adaptercollection.Contains(adapterGuid) ? adaptercollection[adapterGuid] : null;
            }
        }

        /// <summary>
        /// Gets the subset of adapters that can be used with the specified device.
        /// </summary>        
        public Adapter[] GetCompatibleAdapters(IPortableDevice device) {            
            lock (padlock) {
                List<Adapter> adapters = new List<Adapter>();

                // Order follows the file listing, so which non-class adapter stops the search
                // depends on that order.
                foreach (Adapter adapter in adaptercollection) {
                    if (IsCompatible(device, adapter)) {
                        adapters.Add(adapter);

                        //If this is a DAP, don't add any other adapters that might be compatible
                        //with this device.  Dap-only devices do not have primary & alternate adapters.
                        if (!adapter.IsClass)
                            break;
                    }
                }

                return adapters.ToArray();
            }
        }

        public Boolean IsIdentifierCompatible(IPortableDevice device, Identifier identifier) {
            lock (padlock) {
                // Every check is combined with AND; a null pattern in the identifier counts as a
                // match.
                Boolean isCompat = true;

                isCompat &= IsMatch(identifier.Manufacturer, device.Vendor);
                isCompat &= IsMatch(identifier.Model, device.Product);
                isCompat &= IsMatch(identifier.OperatingSystem, device.OperatingSystemName);

                UsbInfo device_usbinfo = device.UsbInfo;
                if (device_usbinfo != null &&
                    !String.IsNullOrEmpty(device_usbinfo.VID) &&
                    !String.IsNullOrEmpty(device_usbinfo.PID)) {
                    isCompat &= IsMatch(identifier.UsbVid, device_usbinfo.VID);
                    isCompat &= IsMatch(identifier.UsbPid, device_usbinfo.PID);
                } else {
                    // Without USB ids on the device, only identifiers that give no VID or PID can
                    // match.
                    isCompat &= String.IsNullOrEmpty(identifier.UsbVid) && String.IsNullOrEmpty(identifier.UsbPid);
                }

                if (identifier.ProtocolSpecified) {
                    isCompat &= ToApplicationProtocol(identifier.Protocol) == device.ApplicationProtocol;
                }

                // The file test is skipped for unmounted devices, which then pass it.
                if (isCompat && !String.IsNullOrEmpty(identifier.FilePath) && device.IsMounted) {
                    Boolean fileFound = false;

                    foreach (IStorage storage in device.GetStorages()) {
                        fileFound = DevicePath.FileExists(storage.RootFolder, identifier.FilePath);
                        if (fileFound) {
                            break;
                        }
                    }

                    isCompat &= fileFound;
                }


                if (identifier.Properties != null) {
                    isCompat &= device.Properties != null;
                    if (isCompat) {
                        foreach (Property property in identifier.Properties) {
                            // A property the device lacks gives null and fails the identifier.
                            String value = device.Properties[property.Name];
                            isCompat &= value != null && IsMatch(property.Value, value);
                            if (!isCompat)
                                break;
                        }
                    }
                }
                return isCompat;
            }
        }

        private Boolean IsCompatible(IPortableDevice device, Adapter adapter) {
            if (device == null) {
                throw new ArgumentNullException("device");
            }

            if (adapter == null) {
                throw new ArgumentNullException("adapter");
            }

            Boolean isSatisfied = false;
            // Any single identifier that matches makes the adapter compatible; an adapter with no
            // identifiers never does.
            foreach (Identifier identifier in adapter.Identifiers) {
                isSatisfied = IsIdentifierCompatible(device, identifier);
                if (isSatisfied)
                    break;
            }
            return isSatisfied;
        }



        private static Boolean IsMatch(String regExStr, String instanceStr) {
            Boolean isMatch = true;
            if (regExStr != null) {
                // The pattern is unanchored, so "abc" also matches "xabcx". A null instance string
                // makes IsMatch throw.
                Regex regEx = new Regex(regExStr);
                isMatch = regEx.IsMatch(instanceStr);
            }
            return isMatch;
        }

        private static ApplicationProtocol ToApplicationProtocol(Protocol adapterProtocol) {
            ApplicationProtocol appProtocol = ApplicationProtocol.Unknown;
            switch (adapterProtocol) {
                case Protocol.Msc:
                    appProtocol = ApplicationProtocol.Msc;
                    break;
                case Protocol.Mtp:
                    appProtocol = ApplicationProtocol.Mtp;
                    break;
                case Protocol.Nokia:
                    appProtocol = ApplicationProtocol.Nokia;
                    break;
                case Protocol.Ptp:
                    appProtocol = ApplicationProtocol.Ptp;
                    break;
                case Protocol.Rapi:
                    // Rapi corresponds to WMDM, not to a protocol of its own name.
                    appProtocol = ApplicationProtocol.WMDM;
                    break;
                // An unmapped protocol gives Unknown, which matches only devices that also report
                // Unknown.
                default:
                    break;
            }
            return appProtocol;
        }

        /// <summary>
        /// Gets an adapter for the specified file path.
        /// </summary>
        /// <param name="filePath">File path of the file to retrieve.</param>
        /// <returns>The retrieved adapter, or null if the file does not exist.</returns>
        public static Adapter GetFromFilePath(String filePath) {            		
            lock (padlock) {
                return AdapterSerializer.Deserialize(filePath);
            }            
        }

        /// <summary>
        /// Tests whether or not there is a cached adapter with the specified guid.
        /// </summary>
        /// <param name="adapterGuid">Guid to search for.</param>
        public bool Contains(String adapterGuid) {
            lock (padlock) {
                return adaptercollection.Contains(adapterGuid);
            }            
        }

        /// <summary>
        /// The adapter that should be set on the device when there is a new adapter to set.
        /// </summary>
        public Adapter GetDefaultAdapter {
            get {
                lock (padlock) {                    
                    // The indexer throws KeyNotFoundException if the default adapter file was not
                    // loaded.
                    return adaptercollection[defaultAdapterGuid];
                }
            }
        }

        /// <summary>
        /// Collection of adapters this adapter set is keeping track of.
        /// </summary>
        public IList<Adapter> Adapters {
            get {
                lock (padlock) {                                        
                    // Returns a snapshot copy, so a later Reload does not change lists already
                    // handed out.
                    return new List<Adapter>(adaptercollection);
                }                
            }
        }
    }
}
