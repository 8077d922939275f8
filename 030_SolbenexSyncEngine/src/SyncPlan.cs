using System.IO;
using System.Xml.Serialization;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// A sync plan that has to be conducted between the desktop database and the device database.
    /// It holds a desktop plan and a device plan containing the planning results for both sides,
    /// respectively.
    /// </summary>
    public class SyncPlan
    {
        internal SyncPlan()
        {
            // Both side plans are created up front, so IsEmpty and the conflict code can read them
            // without null checks.
            DesktopPlan = new LibraryPlan();
            DevicePlan = new LibraryPlan();
        }

        public LibraryPlan DesktopPlan { get; set; }
        public LibraryPlan DevicePlan { get; set; }

        public bool IsEmpty
        {
            get { return DesktopPlan.IsEmtpy && DevicePlan.IsEmtpy; }
        }

        /// <summary>
        /// This method is used to dump the sync plan to a given file. This methods primarily
        /// exists to diagnose sync problems.
        /// </summary>
        /// <param name="filePath">Path to the file into which to dump the plan.</param>
        public void Dump(string filePath)
        {
            // Overwrites any existing file. XmlSerializer needs public read/write members, which
            // is why the plan properties have public setters.
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                XmlSerializer ser = new XmlSerializer(GetType());
                ser.Serialize(writer, this);
            }
        }

    }
}
