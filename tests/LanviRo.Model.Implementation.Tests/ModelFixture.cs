using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LanviRo.Model.Implementation;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Publishing.Plugins;
using Ninject.Core;
using Solbenex.Components.Common;
using Xunit;

// The model is one per process (DtModel.Instance), so the tests share it and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanviRo.Model.Implementation.Tests
{
    /// <summary>
    /// The model as Program.Main builds it: a kernel of ModelModule, CommonModule and
    /// PublishingPluginModule published as DTInject.Kernel, then DtModel, for a new user whose
    /// data, settings and media folders lie in a fresh temporary folder.
    /// </summary>
    public sealed class ModelFixture : IDisposable
    {
        public ModelFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(Root, "config");
            Directory.CreateDirectory(config);
            Directory.CreateDirectory(Path.Combine(Root, "Music"));
            Directory.CreateDirectory(Path.Combine(Root, "Pictures"));
            // The user's music and picture folders, which become the first library folders.
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"),
                "XDG_MUSIC_DIR=\"" + Path.Combine(Root, "Music") + "\"\nXDG_PICTURES_DIR=\"" + Path.Combine(Root, "Pictures") + "\"\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));

            Settings.Default.LoggedInUserId = Guid.NewGuid().ToString();
            Settings.Default.Save();

            Kernel = new StandardKernel(new ModelModule(), new CommonModule(), new PublishingPluginModule());
            DTInject.Kernel = Kernel;
            Model = DtModel.Instance;
        }

        public string Root { get; private set; }

        public IKernel Kernel { get; private set; }

        public DtModel Model { get; private set; }

        /// <summary>
        /// A new empty folder below the fixture's root.
        /// </summary>
        public string NewFolder(string name)
        {
            string folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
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
        /// Waits up to the timeout for the condition, looking every 100 ms.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 20000)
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
            Model.User.PrepareModelForShutdown();
            Model.User.ShutdownModel();
            Model.Dispose();
            // Deleted at exit, once the model's background threads have let go of the files.
            string root = Root;
            AppDomain.CurrentDomain.ProcessExit += delegate { CommonFunctions.Try(() => Directory.Delete(root, true)); };
        }
    }

    [CollectionDefinition("Model")]
    public class ModelCollection : ICollectionFixture<ModelFixture>
    {
    }
}
