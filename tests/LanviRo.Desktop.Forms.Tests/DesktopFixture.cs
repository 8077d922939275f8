using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Forms;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;
using LanviRo.Desktop.Themes;
using LanviRo.Model.Implementation;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Publishing.Plugins;
using Ninject.Core;
using Solbenex.Components.Common;
using LanviRo.Tests;
using Xunit;

// The model is one per process (DtModel.Instance), so the tests share it and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// The desktop as Program.Main builds it, for a new user whose data, settings and media
    /// folders lie in a fresh temporary folder: the theme takes 008's resources, the kernel of
    /// PresentationModule, ModelModule, CommonModule and PublishingPluginModule is published as
    /// DTInject.Kernel, and a user interface thread runs a message loop whose context is
    /// DTGlobals.Context (as DtApplication sets it). WinForms work goes through OnUi.
    /// </summary>
    public sealed class DesktopFixture : NewUserFixture, IDisposable
    {
        private readonly Thread uiThread;
        private Form host;

        public DesktopFixture()
            : base("desktop", "Music", "Pictures", "Videos")
        {
            Settings.Default.StartupCount = 0;
            Settings.Default.Save();

            // Program.SetupCulture: the theme looks its values up in 008's resources.
            ThemeManager.Instance.FallbackResourceManager = LanviRo.Desktop.Forms.Properties.Resources.ResourceManager;
            ThemeManager.Instance.Culture = Thread.CurrentThread.CurrentUICulture;

            using (ManualResetEvent started = new ManualResetEvent(false))
            {
                uiThread = new Thread(() =>
                {
                    // Program.Main's thread: WinForms' synchronization context sends every post to a
                    // control made by the first thread that touches it, so the kernel and model are made here.
                    Application.EnableVisualStyles();
                    // As Program.Main's ThreadExceptionDidOccur: logged, and the program goes on.
                    Application.ThreadException += (sender, e) => ErrorLog.Default.WriteFatalError(e.Exception, "Thread crashed");
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    Kernel = new StandardKernel(new PresentationModule(), new ModelModule(), new CommonModule(), new PublishingPluginModule());
                    DTInject.Kernel = Kernel;
                    Model = DtModel.Instance;
                    host = new Form { Width = 1024, Height = 700, ShowInTaskbar = false };
                    host.Load += delegate
                    {
                        DTGlobals.Context = SynchronizationContext.Current;
                        started.Set();
                    };
                    Application.Run(host);
                });
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.IsBackground = true;
                uiThread.Start();
                Assert.True(started.WaitOne(30000), "the user interface thread did not start");
            }
        }

        /// <summary>
        /// The window the tests place views in (the main window's place).
        /// </summary>
        public Form Host
        {
            get { return host; }
        }

        /// <summary>
        /// Runs the work on the user interface thread and waits for it; its exception is rethrown.
        /// </summary>
        public void OnUi(Action action)
        {
            Exception failure = null;
            IAsyncResult done = host.BeginInvoke((MethodInvoker)delegate
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            if (!done.AsyncWaitHandle.WaitOne(120000))
                throw new TimeoutException("user interface work did not end");
            if (failure != null)
                throw new InvalidOperationException("user interface work failed", failure);
        }

        public T OnUi<T>(Func<T> function)
        {
            T result = default(T);
            OnUi(() => { result = function(); });
            return result;
        }

        public void Dispose()
        {
            // The getting-started page scans the subnets for phones when Bonjour can't start (here);
            // its threads would keep the test host from ending.
            Model.DeviceManager.StopScanForDntpDevices();
            WaitFor(() => !Model.DeviceManager.IsScanInProgress);
            // The program's quit order (ExitCommand): model, shutdown events, then the window. A
            // desktop that froze in a test (which failed then) never ends it, nor the test host.
            bool ended = System.Threading.Tasks.Task.Run(() =>
            {
                Model.Dispose();
                Model.User.PrepareModelForShutdown();
                Model.User.ShutdownModel();
                CommonFunctions.Try(() => host.Invoke((MethodInvoker)host.Close));
            }).Wait(60000);
            string root = Root;
            AppDomain.CurrentDomain.ProcessExit += delegate { CommonFunctions.Try(() => Directory.Delete(root, true)); };
            if (!ended)
                Environment.Exit(1);
        }
    }

    [CollectionDefinition("Desktop")]
    public class DesktopCollection : ICollectionFixture<DesktopFixture>
    {
    }
}
