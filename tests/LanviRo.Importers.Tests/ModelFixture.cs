using System;
using System.IO;
using LanviRo.Model.Implementation;
using LanviRo.Publishing.Plugins;
using Ninject.Core;
using Solbenex.Components.Common;
using LanviRo.Tests;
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
    public sealed class ModelFixture : NewUserFixture, IDisposable
    {
        public ModelFixture()
            : base("importers", "Music", "Pictures")
        {
            Directory.CreateDirectory(Path.Combine(Root, "Videos"));
            Kernel = new StandardKernel(new ModelModule(), new CommonModule(), new PublishingPluginModule());
            DTInject.Kernel = Kernel;
            Model = DtModel.Instance;
            // The newest video folder takes new downloads.
            Model.UserPreferences.SetLibrarySource(MediaType.Video, Path.Combine(Root, "Videos"));
        }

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
