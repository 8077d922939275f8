// Stand-in for SharePodLib: the library-wide registry of iPod file systems. File systems are
// registered as iPods are found; none are found here, so the list stays empty.
using System.Collections.Generic;
using SharePodLib.IPodDevice.FileSystems;

namespace SharePodLib
{
    public static class SharePodLib
    {
        private static readonly List<DeviceFileSystem> registeredFileSystems = new List<DeviceFileSystem>();

        /// <summary>The file systems of the iPods known to the library, each with its iTunes folder.</summary>
        public static IList<DeviceFileSystem> RegisteredFileSystems
        {
            get { return registeredFileSystems.AsReadOnly(); }
        }
    }
}
