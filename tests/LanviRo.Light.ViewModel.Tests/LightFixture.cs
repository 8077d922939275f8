using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanviRo.Model.Implementation;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Tests;
using Xunit;

// The model is one per process (DtModel.Instance), so the tests share it and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanviRo.Light.ViewModel.Tests
{
    /// <summary>
    /// The model the Light program works on, for a new user whose data, settings and media
    /// folders lie in a fresh temporary folder, with the model's kernel published as
    /// DTInject.Kernel (the sync executor builds its sync commands from it).
    /// </summary>
    public sealed class LightFixture : NewUserFixture, IDisposable
    {
        public LightFixture()
            : base("light", "Music", "Pictures")
        {
            // The program's first start: the model counts it as start 1.
            Settings.Default.StartupCount = 0;
            Settings.Default.Save();

            DTInject.Kernel = new StandardKernel(new ModelModule(), new CommonModule());
            Model = DtModel.Instance;
            // The library's first load, as the Light program's database updater runs it at launch.
            ((PersistentMediaLibraryModel)Model.MediaLibrary).UpdateDatabase();
        }

        /// <summary>
        /// Makes a new folder, with a music folder and what fill puts into it, appear as the
        /// connected mass-storage device, and returns the device the model reports for it.
        /// </summary>
        public IDevice ConnectStick(out string folder, Action<string> fill = null)
        {
            folder = Path.Combine(Root, "stick-" + Guid.NewGuid().ToString("N"));
            string staging = NewFolder("staging");
            Directory.CreateDirectory(Path.Combine(staging, "music"));
            if (fill != null)
                fill(staging);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", folder);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
            Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "Acme Player");
            List<IDevice> arrived = new List<IDevice>();
            // Only the stick's arrival: the phone of the Wi-Fi tests may be announced again meanwhile.
            EventHandler<DeviceEventArgs> onArrived = (sender, e) => { if (e.Device.Application == ApplicationProtocol.Msc) lock (arrived) arrived.Add(e.Device); };
            Model.DeviceManager.DeviceArrived += onArrived;
            Model.DeviceManager.LoadConnectedDevices();
            Directory.Move(staging, folder);
            bool found = WaitFor(() => { lock (arrived) return arrived.Count > 0; });
            Model.DeviceManager.DeviceArrived -= onArrived;
            Assert.True(found, "the stick did not arrive");
            return arrived[0];
        }

        /// <summary>
        /// Adds songs to the library and waits until the library lists them.
        /// </summary>
        public void AddToLibrary(params string[] files)
        {
            ICollection<IMedia> added = Model.MediaLibrary.AddFiles(files, new PLProgress((progress, message, index, total) => { }));
            Assert.True(WaitFor(() => added.All(media => Model.MediaLibrary.GetMediaById(media.Id) != null)), "the songs were not added");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", null);
            Model.User.PrepareModelForShutdown();
            Model.User.ShutdownModel();
            Model.Dispose();
            CommonFunctions.Try(() => Directory.Delete(Root, true));
        }
    }

    [CollectionDefinition("Light")]
    public class LightCollection : ICollectionFixture<LightFixture>
    {
    }
}
