/*
 * Holds the desktop-side map from device guid to adapter binding as a process-wide singleton,
 * backed by an XML file in the user's application data folder. The instance is built eagerly and
 * loads that file once in its constructor. Every read and write then locks the instance, and each
 * change that alters the map rewrites the whole file. A missing or unreadable file at startup
 * leaves the map empty.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Solbenex.Components.Common;

namespace Solbenex.Components.DeviceAdapters {
    public class AdapterRegistry
    {
        private static readonly AdapterRegistry instance = new AdapterRegistry();

        public static AdapterRegistry Instance
        {
            get
            {
                return AdapterRegistry.instance;
            }
        }

        /// <summary>
        /// Replaced as a whole by Deserialize; this empty set remains when no file loads.
        /// </summary>
        private AdapterBindings adapterBindings = new AdapterBindings();

        private AdapterRegistry()
        {
            this.Deserialize();
        }

        public AdapterBinding GetBinding(String deviceGuid)
        {
            lock (this)
            {
                return this.adapterBindings.GetBinding(deviceGuid);
            }
        }

        /// <summary>
        /// HasBinding takes the same lock again, which Monitor allows for the thread already
        /// holding it.
        /// </summary>
        public Boolean TryGetBinding(String deviceGuid, out AdapterBinding adapterBinding)
        {
            lock (this)
            {
                if (this.HasBinding(deviceGuid))
                {
                    adapterBinding = this.adapterBindings.GetBinding(deviceGuid);
                    return true;
                }
                adapterBinding = null;
                return false;
            }
        }

        public Boolean HasBinding(String deviceGuid)
        {
            lock (this)
            {
                return this.adapterBindings.HasBinding(deviceGuid);
            }
        }

        public void SetBinding(String deviceGuid, AdapterBinding adapterBinding)
        {
            lock (this)
            {
                // The file is rewritten only when AddBinding reports a change.
                if (this.adapterBindings.AddBinding(deviceGuid, adapterBinding))
                {
                    this.Serialize();
                }
            }
        }

        public void RemoveBinding(String deviceGuid)
        {
            lock (this)
            {
                if (HasBinding(deviceGuid))
                {
                    this.adapterBindings.RemoveBinding(deviceGuid);
                    this.Serialize();
                }
            }
        }

        /// <summary>
        /// Overwrites the file rather than appending; exceptions are not caught here and reach the
        /// caller of SetBinding or RemoveBinding.
        /// </summary>
        private void Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AdapterBindings));
                using (TextWriter writer = new StreamWriter(AdapterRegistry.GetSerializeFilePath(), false))
                {
                    serializer.Serialize(writer, this.adapterBindings);
                }
        }

        private void Deserialize()
        {
            try
            {
                String filePath = AdapterRegistry.GetSerializeFilePath();
                if (File.Exists(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AdapterBindings));
                    using (FileStream stream = new FileStream(filePath, FileMode.Open))
                    {
                        this.adapterBindings = (AdapterBindings)serializer.Deserialize(stream);
                    }
                }
            }
            catch(Exception) {}
        }

        private static String GetSerializeFilePath()
        {
            return Path.Combine(CommonFunctions.GetUserDesktopAppDataPath(), "adapter bindings.xml");
        }
    }
}
