// Stand-in for SharePodLib: what an iPod reports about itself (model family, serial number, name).
namespace SharePodLib.Parsers.SysInfo
{
    public class IPodDeviceInfo
    {
        private readonly IPodFamily family;
        private readonly int familyId;
        private readonly string serialNumber;
        private readonly string friendlyName;

        internal IPodDeviceInfo(IPodFamily family, int familyId, string serialNumber, string friendlyName)
        {
            this.family = family;
            this.familyId = familyId;
            this.serialNumber = serialNumber;
            this.friendlyName = friendlyName;
        }

        public IPodFamily Family
        {
            get { return family; }
        }

        /// <summary>Numeric model family id.</summary>
        public int FamilyId
        {
            get { return familyId; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
        }

        /// <summary>The name the user gave the iPod.</summary>
        public string FriendlyName
        {
            get { return friendlyName; }
        }
    }
}
