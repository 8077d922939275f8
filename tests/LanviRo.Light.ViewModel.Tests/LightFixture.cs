using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LanviRo.Model.Implementation;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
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
    public sealed class LightFixture : IDisposable
    {
        public LightFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "light-" + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(Root, "config");
            Directory.CreateDirectory(config);
            Directory.CreateDirectory(Path.Combine(Root, "Music"));
            Directory.CreateDirectory(Path.Combine(Root, "Pictures"));
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"),
                "XDG_MUSIC_DIR=\"" + Path.Combine(Root, "Music") + "\"\nXDG_PICTURES_DIR=\"" + Path.Combine(Root, "Pictures") + "\"\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));

            Settings.Default.LoggedInUserId = Guid.NewGuid().ToString();
            // The program's first start: the model counts it as start 1.
            Settings.Default.StartupCount = 0;
            Settings.Default.Save();

            DTInject.Kernel = new StandardKernel(new ModelModule(), new CommonModule());
            Model = DtModel.Instance;
            // The library's first load, as the Light program's database updater runs it at launch.
            ((PersistentMediaLibraryModel)Model.MediaLibrary).UpdateDatabase();
        }

        public string Root { get; private set; }

        public DtModel Model { get; private set; }

        public string NewFolder(string name)
        {
            string folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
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
        /// Writes a short MP3 (ten silent MPEG-1 layer III frames) tagged with title, artist and
        /// album.
        /// </summary>
        public static string WriteMp3(string folder, string name, string title, string artist, string album)
        {
            string path = Path.Combine(folder, name);
            byte[] frame = new byte[417];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            using (FileStream stream = File.Create(path))
            {
                for (int i = 0; i < 10; i++)
                    stream.Write(frame, 0, frame.Length);
            }
            using (TagLib.File file = TagLib.File.Create(path))
            {
                file.Tag.Title = title;
                file.Tag.Performers = new[] { artist };
                file.Tag.Album = album;
                file.Save();
            }
            return path;
        }

        /// <summary>
        /// Adds songs to the library and waits until the library lists them.
        /// </summary>
        public void AddToLibrary(params string[] files)
        {
            ICollection<IMedia> added = Model.MediaLibrary.AddFiles(files, new PLProgress((progress, message, index, total) => { }));
            Assert.True(WaitFor(() => added.All(media => Model.MediaLibrary.GetMediaById(media.Id) != null)), "the songs were not added");
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(100);
            }
            return true;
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
