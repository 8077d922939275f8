using System;
using System.IO;
using LanviRo.Model.Implementation;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Publishing.Plugins;
using Ninject.Core;
using Solbenex.Components.Common;
using Xunit;

// The model is one per process (DtModel.Instance), so the tests share it and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanviRo.Importers.Tests
{
    /// <summary>
    /// The model as Program.Main builds it: a kernel of CommonModule, ModelModule and
    /// PublishingPluginModule published as DTInject.Kernel, then DtModel, for a new user whose
    /// data, settings and media folders lie in a fresh temporary folder.
    /// </summary>
    public sealed class ModelFixture : IDisposable
    {
        public ModelFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "importers-" + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(Root, "config");
            Directory.CreateDirectory(config);
            foreach (string folder in new[] { "Music", "Pictures", "Videos" })
                Directory.CreateDirectory(Path.Combine(Root, folder));
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"),
                "XDG_MUSIC_DIR=\"" + Path.Combine(Root, "Music") + "\"\nXDG_PICTURES_DIR=\"" + Path.Combine(Root, "Pictures") + "\"\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));

            Settings.Default.LoggedInUserId = Guid.NewGuid().ToString();
            Settings.Default.Save();

            Kernel = new StandardKernel(new ModelModule(), new CommonModule(), new PublishingPluginModule());
            DTInject.Kernel = Kernel;
            Model = DtModel.Instance;
            // The newest video folder takes new downloads.
            Model.UserPreferences.SetLibrarySource(MediaType.Video, Path.Combine(Root, "Videos"));
        }

        public string Root { get; private set; }

        public IKernel Kernel { get; private set; }

        public DtModel Model { get; private set; }

        public void Dispose()
        {
            Model.User.PrepareModelForShutdown();
            Model.User.ShutdownModel();
            Model.Dispose();
            CommonFunctions.Try(() => Directory.Delete(Root, true));
        }
    }

    [CollectionDefinition("Model")]
    public class ModelCollection : ICollectionFixture<ModelFixture>
    {
    }
}
