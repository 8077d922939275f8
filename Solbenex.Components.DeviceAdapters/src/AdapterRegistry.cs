using System;
using System.IO;
using System.Xml.Serialization;
using Solbenex.Components.Common;

namespace Solbenex.Components.DeviceAdapters {

    /// <summary>
    /// Stores a map of device guids to adapter bindings.
    /// </summary>
    public class AdapterRegistry {

        /// <summary>
        /// Gets the singleton instance of AdapterRegistry.
        /// </summary>
        static public AdapterRegistry Instance {
            get {
                return instance;
            }
        }

        // Singleton
        static private readonly AdapterRegistry instance = new AdapterRegistry();

        // Map of device guids to adapter bindings.
        private AdapterBindings adapterBindings = new AdapterBindings();

        // Private Construction is for Singleton implementation
        private AdapterRegistry() {
            Deserialize();
        }

        /// <summary>
        /// Gets a stored binding
        /// </summary>
        /// <param name="deviceGuid">Identifier of the device to get the binding for.</param>
        /// <returns>Binding that was gotten</returns>
        public AdapterBinding GetBinding(String deviceGuid) {
            // Locks on the instance, which is publicly reachable, so outside code that locks it
            // shares this lock.
            lock (this) {               
                return adapterBindings.GetBinding(deviceGuid);
            }            
        }

        /// <summary>
        /// Tries to get a stored binding
        /// </summary>
        /// <param name="deviceGuid">Identifier of the device to get the binding for.</param>
        /// <param name="adapterBinding">Out parameter that gets the binding that was gotten</param>
        /// <returns>True if the binding could be gotten, otherwise false.</returns>
        public Boolean TryGetBinding(String deviceGuid, out AdapterBinding adapterBinding) {
            lock (this) {
                // Reentrant call: HasBinding takes the same lock again on this thread.
                if (HasBinding(deviceGuid)) {
                    adapterBinding = adapterBindings.GetBinding(deviceGuid);
                    return true;
                }

                adapterBinding = null;
                return false;                               
            }                        
        }

        /// <summary>
        /// Tests to see if there is a binding in the registry for the specified device.
        /// </summary>
        /// <param name="deviceGuid">Identifier for the device at which to look.</param>
        /// <returns>True if there is a record of an adapter being set on the device, otherwise false.</returns>
        public Boolean HasBinding(String deviceGuid) {
            lock (this) {
                return adapterBindings.HasBinding(deviceGuid);
            }            
        }

        /// <summary>
        /// Stores a binding.
        /// </summary>
        /// <param name="deviceGuid">Identifier of the device to which to associate the binding.</param>
        /// <param name="adapterBinding">Binding to store.</param>
        public void SetBinding(String deviceGuid, AdapterBinding adapterBinding) {

            lock (this) {
                // Sets the binding and persists the bindings when they have changed
                if (adapterBindings.AddBinding(deviceGuid, adapterBinding)) {
                    // Write errors are not caught here and reach the caller; Save swallows them.
                    Serialize();
                }
            }            
        }

        /// <summary>
        /// Deletes any binding for the specified device.
        /// </summary>
        /// <param name="deviceGuid">Identifier of the device to delete the binding for.</param>
        public void RemoveBinding(String deviceGuid) {

            lock (this) {
                if (HasBinding(deviceGuid)) {
                    adapterBindings.RemoveBinding(deviceGuid);
                    Serialize();
                }
            }            
        }

        private void Serialize() {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AdapterBindings));
                        
            // Overwrites the whole file with the full in-memory map each time.
            using (TextWriter textWriter = new StreamWriter(GetSerializeFilePath(), false)) {
                xmlSerializer.Serialize(textWriter, adapterBindings);
            }            
        }

        private void Deserialize() {
            try {
                String filePath = GetSerializeFilePath();
                if (File.Exists(filePath)) {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(AdapterBindings));
                    using (FileStream fs = new FileStream(filePath, FileMode.Open)) {
                        // A corrupt file leaves the empty map in place, and the next Serialize
                        // overwrites that file.
                        adapterBindings = (AdapterBindings)xmlSerializer.Deserialize(fs);
                    }
                }
            } catch (Exception) {}
        }
    
        private static String GetSerializeFilePath() {
            return Path.Combine(CommonFunctions.GetUserDesktopAppDataPath(), "adapter bindings.xml");
        }
    }
}
