/*
 * Loads every adapter definition file from the adapters folder into a guid-keyed collection and
 * answers which adapters fit a connected device. A lazily created singleton fills the collection
 * on construction and on Reload. Every public member locks one static object, which nested calls
 * such as Reload inside Instance simply re-enter. An adapter fits when any of its identifiers
 * fits, and an identifier fits when every criterion it sets matches: name patterns, USB ids,
 * protocol, a file on the device and device properties.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceUtilities;


namespace Solbenex.Components.DeviceAdapters {
    public sealed class LocalAdapterSet : IAdapterSet
    {
        /// <summary>
        /// Guards both singleton creation and all access to the collection.
        /// </summary>
        private static readonly object padlock = new object();
        private static LocalAdapterSet instance = null;
        /// <summary>
        /// Key read by GetDefaultAdapter; that getter uses the collection indexer, so it throws
        /// when no adapter with this guid was loaded.
        /// </summary>
        private const String defaultAdapterGuid = "abe6aa53-1e79-480c-9e75-335ea590239d";
        
        public static IAdapterSet Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new LocalAdapterSet();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Keeps the order files were enumerated in, which decides the order GetCompatibleAdapters
        /// tests adapters in.
        /// </summary>
        private readonly Adaptercollection adaptercollection = new Adaptercollection();

        private LocalAdapterSet()
        {
            this.Reload();
        }

        /// <summary>
        /// Clearing first makes adapters whose files were removed drop out. A file that throws
        /// while loading or adding, including one whose guid is already loaded, is logged and
        /// skipped, so one bad file does not stop the rest.
        /// </summary>
        public void Reload()
        {
            lock (padlock)
            {
                this.adaptercollection.Clear();

                foreach (String filePath in Directory.GetFiles(CommonFunctions.GetAdaptersPath()))
                {
                    try {
                        this.adaptercollection.Add(LocalAdapterSet.GetFromFilePath(filePath));
                    } catch (Exception e) {
                        ErrorLog.Default.WriteError(e, "LocalAdapterSet() -- error loading adapter: " + filePath);
                    }
                }
            }
        }

        /// <summary>
        /// The adapter with the given guid, or null when none with that guid is loaded (the
        /// collection's indexer alone would throw KeyNotFoundException).
        /// </summary>
        public Adapter Get(String adapterGuid)
        {
            lock (padlock)
            {
                return this.adaptercollection.Contains(adapterGuid) ? this.adaptercollection[adapterGuid] : null;
            }
        }

        /// <summary>
        /// Adapters are tested in collection order; class adapters accumulate, and the first
        /// compatible non-class adapter is added and ends the scan. Example: the order [class A
        /// fits, B fits and is not a class, C fits] returns [A, B].
        /// </summary>
        public Adapter[] GetCompatibleAdapters(IPortableDevice device)
        {
            lock (padlock)
            {
                List<Adapter> lstAdapters = new List<Adapter>();
                foreach (Adapter adapter in this.adaptercollection)
                {
                    if (this.IsCompatible(device, adapter))
                    {
                        lstAdapters.Add(adapter);
                        if (!adapter.IsClass)
                        {
                            break;
                        }
                    }
                }
                return lstAdapters.ToArray();
            }
        }

        public Boolean IsIdentifierCompatible(IPortableDevice device, Identifier identifier)
        {
            lock (padlock)
            {
                // Starts true and is ANDed with each criterion, so criteria the identifier leaves
                // unset keep the match.
                Boolean isMatch = true;
                isMatch &= LocalAdapterSet.IsMatch(identifier.Manufacturer, device.Vendor);
                isMatch &= LocalAdapterSet.IsMatch(identifier.Model, device.Product);
                isMatch &= LocalAdapterSet.IsMatch(identifier.OperatingSystem, device.OperatingSystemName);

                UsbInfo usbInfo = device.UsbInfo;
                // A device without USB info matches only identifiers that name neither a VID nor a
                // PID.
                if (usbInfo != null)
                {
                    isMatch &= LocalAdapterSet.IsMatch(identifier.UsbVid, usbInfo.VID);
                    isMatch &= LocalAdapterSet.IsMatch(identifier.UsbPid, usbInfo.PID);
                }
                else
                {
                    // VID/PID specified but device is not USB
                    isMatch &= (String.IsNullOrEmpty(identifier.UsbVid) && String.IsNullOrEmpty(identifier.UsbPid));
                }

                // Without ProtocolSpecified the Protocol value is ignored, as with the other
                // optional XML fields.
                if (identifier.ProtocolSpecified)
                {
                    isMatch &= LocalAdapterSet.ToApplicationProtocol(identifier.Protocol) == device.ApplicationProtocol;
                }

                // The file check runs only if everything so far matched and the device is mounted;
                // on an unmounted device the file criterion is skipped rather than failed. Any one
                // storage holding the file is enough.
                if (isMatch && !String.IsNullOrEmpty(identifier.FilePath) && device.IsMounted)
                {
                    Boolean hasFile = false;
                    foreach (IStorage storage in device.GetStorages())
                    {
                        hasFile = DevicePath.FileExists(storage.RootFolder, identifier.FilePath);
                        if (hasFile)
                        {
                            break;
                        }
                    }
                    isMatch &= hasFile;
                }

                // Each listed property must be present on the device and match its pattern; the
                // loop stops at the first failure.
                if (identifier.Properties != null)
                {
                    isMatch &= device.Properties != null;
                    if (isMatch)
                    {
                        foreach (Property devProperty in identifier.Properties)
                        {
                            String deviceValue = device.Properties[devProperty.Name];
                            isMatch &= (deviceValue != null && LocalAdapterSet.IsMatch(devProperty.Value, deviceValue));
                            if (!isMatch)
                            {
                                break;
                            }
                        }
                    }
                }

                return isMatch;
            }
        }

        /// <summary>
        /// True at the first identifier that matches; an empty identifier list gives false.
        /// </summary>
        private Boolean IsCompatible(IPortableDevice device, Adapter adapter)
        {
            if (device == null) { throw new ArgumentNullException("device"); }
            if (adapter == null) { throw new ArgumentNullException("adapter"); }

            Boolean isCompatible = false;
            foreach (Identifier identifier in adapter.Identifiers)
            {
                isCompatible = this.IsIdentifierCompatible(device, identifier);
                if (isCompatible)
                {
                    break;
                }
            }

            return isCompatible;
        }

        /// <summary>
        /// A null pattern matches anything. Patterns are unanchored and case-sensitive: "Nok"
        /// matches "Nokia Corp" unless the pattern itself adds ^ and $.
        /// </summary>
        private static Boolean IsMatch(String regExStr, String instanceStr)
        {
            Boolean isMatch = true;
            if (regExStr != null)
            {
                Regex regEx = new Regex(regExStr);
                isMatch = regEx.IsMatch(instanceStr);
            }
            return isMatch;
        }

        /// <summary>
        /// Protocols outside the five listed map to Unknown, which then matches only a device
        /// reporting Unknown.
        /// </summary>
        private static ApplicationProtocol ToApplicationProtocol(Protocol adapterProtocol)
        {
            ApplicationProtocol apProtocol = ApplicationProtocol.Unknown;
            switch (adapterProtocol)
            {
                case Protocol.Msc:
                    apProtocol = ApplicationProtocol.MassStorage;
                    break;
                case Protocol.Mtp:
                    apProtocol = ApplicationProtocol.MediaTransfer;
                    break;
                case Protocol.Nokia:
                    apProtocol = ApplicationProtocol.Nokia;
                    break;
                case Protocol.Ptp:
                    apProtocol = ApplicationProtocol.PictureTransfer;
                    break;
                case Protocol.Rapi:
                    apProtocol = ApplicationProtocol.Rapi;
                    break;
                default:
                    break;
            }
            return apProtocol;
        }

        /// <summary>
        /// Takes the same lock; when called from Reload the lock is simply re-entered.
        /// </summary>
        public static Adapter GetFromFilePath(String filePath)
        {
            lock (padlock)
            {
                return AdapterSerializer.Deserialize(filePath);
            }
        }

        public Boolean Contains(String adapterGuid)
        {
            lock (padlock)
            {
                return this.adaptercollection.Contains(adapterGuid);
            }
        }

        public Adapter GetDefaultAdapter
        {
            get
            {
                lock (padlock)
                {
                    return this.adaptercollection[defaultAdapterGuid];
                }
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while Reload runs.
        /// </summary>
        public IList<Adapter> Adapters
        {
            get
            {
                lock (padlock)
                {
                    return new List<Adapter>(this.adaptercollection);
                }
            }
        }
    }

    /// <summary>
    /// Keyed by adapter guid: Contains and the indexer look adapters up by guid, and Add throws
    /// ArgumentException on a duplicate guid.
    /// </summary>
    internal class Adaptercollection : System.Collections.ObjectModel.KeyedCollection<String, Adapter>
    {
        protected override String GetKeyForItem(Adapter item)
        {
            return item.Guid;
        }
    }
}
