using System;
using System.IO;
using System.Linq;
using Solbenex.Components.Device;
using Xunit;

// The stick is named by a process-wide environment variable, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanviRo.Tests
{
    /// <summary>
    /// A USB stick made by "Acme": a temporary folder that the mass-storage classes find as a
    /// removable drive (named by LANVIRO_MSC_FOLDER).
    /// </summary>
    public sealed class Stick : IDisposable
    {
        public readonly string Folder;
        public readonly MSCDevice Device;

        public Stick()
        {
            Folder = Path.Combine(Path.GetTempPath(), "stick-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", Folder);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
            Device = MSCDevice.GetReadyDevices().Single(d => d.Drive.TrimEnd('/', '\\') == Folder);
        }

        public IFolder Root
        {
            get { return Device.GetStorages().Single().RootFolder; }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", null);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", null);
            Directory.Delete(Folder, true);
        }
    }
}
