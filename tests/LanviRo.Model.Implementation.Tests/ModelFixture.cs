using System;
using System.Collections.Generic;
using System.IO;
using LanviRo.Model.Implementation;
using LanviRo.Publishing.Plugins;
using Ninject.Core;
using Solbenex.Components.Common;
using LanviRo.Tests;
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
    public sealed class ModelFixture : NewUserFixture, IDisposable
    {
        public ModelFixture()
            : base("model", "Music", "Pictures")
        {
            Kernel = new StandardKernel(new ModelModule(), new CommonModule(), new PublishingPluginModule());
            DTInject.Kernel = Kernel;
            Model = DtModel.Instance;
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
