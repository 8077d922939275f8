using System.Xml.Serialization;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A DNTP device's answer to device/ping: when its media database, its name and its passcode
    /// last changed and when it last cancelled a sync, as date strings; each is left out (null)
    /// when the device does not tell.
    /// </summary>
    [XmlRoot("Ping")]
    public class PingResult
    {
        public string DatabaseUpdateTime { get; set; }
        public string DeviceNameUpdateTime { get; set; }
        public string PasscodeUpdateTime { get; set; }
        public string CancelSyncTime { get; set; }
    }
}
