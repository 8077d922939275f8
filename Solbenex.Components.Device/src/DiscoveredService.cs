/*
 * Holds what discovery found about one network service: its address and port, its identity fields,
 * a Bonjour-only sync-lock flag, and the raw name-value pairs the server sent. ToString renders
 * only those raw pairs.
 */
using System;
using System.Net;
using System.Collections.Specialized;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// Internal Device Discovery has deteced this service (etc.)
    /// </summary>
    public class DiscoveredService
    {
        #region Attributes that are applicable to any / every discoverable / compatible server:
        public IPAddress IpAddress;
        public short Port;
        public string ServiceName;
        public string Manufacturer;
        public string Model;
        public string SerialNumber;
        public string VolumeId;
        public string DeviceName;
        public string OperatingSystemName;
        public string OperatingSystemVersion;
        #endregion            

        #region attributes that are specific for Bonjour (PC)
        public bool ReadingDatabaseRequiresSyncLock;
        #endregion 

        /// the set of name-value pairs that the server provided
        public NameValueCollection Properties;

        public override string ToString()
        {
            //display what we did see:
            string rc = string.Empty;
            // Each key becomes one line with all its values in brackets. For example, key "model"
            // with values "A" and "B" gives "[model]: [A][B]" followed by a newline.
            for (int i=0; i< Properties.Count; i++)
            {                           
                rc += String.Format("[{0}]: [{1}]\n",
                    Properties.Keys[i],
                    String.Join("][", Properties.GetValues(i)));
            }
            return rc;
        }

    }
}
