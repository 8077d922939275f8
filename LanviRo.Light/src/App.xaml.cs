using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using LanviRo.Light.Command;
using LanviRo.Light.Controls;
using LanviRo.Light.ViewModel;
using Solbenex.Components.Common;
using Solbenex.Components.Transcode;
using GalaSoft.MvvmLight.Threading;
using DeviceHelperManager = Solbenex.Components.Common.DeviceHelperManager;
using DispatcherHelper = GalaSoft.MvvmLight.Threading.DispatcherHelper;

namespace LanviRo.Light
{
    public partial class App
    {
        #region Startup

        private NotificationController notifyController;
        private DatabaseUpdater dbUpdater;

        /// <summary>
        /// Runs once, before any App instance or window exists. WPF allows the Language metadata
        /// override below only once per type, so it belongs here and not in OnStartup.
        /// </summary>
        static App()
        {
            // Do this directly in the app constructor, not in OnStartup, in case any UI elements
            // are shown by dependents of LanviRo (e.g. a messagebox in Solbenex.Global which examines
            // an environment variable upon construction)
            InitStatics();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // We want to manage the lifetime of the app ourselves rather than have WPF
            // automatically shut it down once there are no windows visible.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // A second running copy stops here, so none of the services below are started.
            if (!SingleAppInstance.AquireOrQuit()) return;

            // The crash callback only sets a flag. The log itself is sent by SendErrorLogs on the
            // next start.
            CrashHandler.Initialize(SendErrorLogOnNextStart);

            // Suppress error messages from MagicDevice to prevent the device alert "Insert Disk" from showing
            // up when removing a device
            NativeMethods.SuppressErrorMessages();

            CommonFunctions.SetDTAppPath();

            DeviceHelperManager.Initialize();

			// Sends the log flagged by a crash in an earlier run. The flag is cleared only in the
			// success callback, so a failed send is tried again on the next start.
			SendErrorLogs();
			
            InitTranscoder();

            // Captured on the UI thread during startup, so this is the dispatcher's context.
            DTGlobals.Context = SynchronizationContext.Current;

            // The shared model classes (the sync executor, the settings migration) take their
            // services from the kernel, as in the desktop program.
            DTInject.Kernel = new Ninject.Core.StandardKernel(new LanviRo.Model.Implementation.ModelModule(), new CommonModule());

            // False means migration onboarding is still open, and Launch is left to its completion
            // event.
            if (SetupMediaLibrary())
            {
                Launch();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ErrorLog.Default.WriteMessage(string.Format("Exit on {0}", Thread.CurrentThread.Name));
            // The inner catch keeps a failing Stop or Dispose from skipping the release steps. The
            // finally also covers a throw from the error log itself.
            try
            {

                try
                {
                    // Both are still null when startup ended before Launch, such as for a second
                    // copy or while onboarding is pending.
                    if (notifyController != null)
                    {
                        notifyController.Stop();
                    }

                    if (dbUpdater != null)
                    {
                        dbUpdater.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "Failed to exit gracefully");
                }
            }
            finally // ensure that these still exist...
            {
                SingleAppInstance.Release();

                DeviceHelperManager.Release();
            }

            base.OnExit(e);
        }

        public bool SetupMediaLibrary()
        {
            var viewModel = new OnBoardingViewModel(Current.Dispatcher);
            if (viewModel.IsMigrationRequired || viewModel.IsWelcomeRequired)
            {
                var view = new OnBoardingWindow();
                view.DataContext = viewModel;
                viewModel.OnBoardingComplete += (sender, e) =>
                {
                    Launch();
                };

                viewModel.RequestShutdown += (sender, e) =>
                {
                    Current.Shutdown();
                };

                viewModel.RequestCloseWindow += (sender, e) =>
                {
                    view.Close();
                };

                // Show does not block, so this returns while onboarding is still on screen.
                view.Show();
                // With migration pending, the caller skips Launch and OnBoardingComplete starts it
                // later. With only the welcome screen, the caller launches straight away.
                return !viewModel.IsMigrationRequired;
            }

            return true;
        }

        private void Launch()
        {
            var viewModel = new DevicesViewModel(Current.Dispatcher);
            notifyController = new NotificationController(viewModel);
            notifyController.Start();
            DeviceWindowManager.Instance.Start(viewModel);

            dbUpdater = new DatabaseUpdater();
            dbUpdater.StartAsync();
        }

        private static void SendErrorLogs()
        {
            try
            {
                if (Light.Properties.Settings.Default.SendErrorLog)
                {
                    ErrorLog.SendCrashLog(() =>
                        {
                            Light.Properties.Settings.Default.SendErrorLog = false;
                            Light.Properties.Settings.Default.Save();
                            ErrorLog.Default.WriteMessage("Error logs sent");
                        });
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Failed to send error logs!");
            }
        }

        private static void SendErrorLogOnNextStart()
        {
            Light.Properties.Settings.Default.SendErrorLog = true;
            Light.Properties.Settings.Default.Save();
        }

        private static void InitStatics()
        {
            Thread.CurrentThread.Name = "Main Thread";
            // Log the current version. Do not localize.

            ErrorLog.Default.WriteMessage("Launching lanviRo Sync v" + CommonFunctions.LanviRoVersion);

            ErrorLog.Default.WriteMessage("OS: " + Environment.OSVersion);

            DispatcherHelper.Initialize();

            // The CultureOverride app setting may be empty or missing to use the thread culture from Windows.
            var value = System.Configuration.ConfigurationManager.AppSettings["CultureOverride"];
            // An empty or missing setting falls back to the Windows culture. Only the UI culture
            // changes; CurrentCulture, used for formatting, is left alone.
            Thread.CurrentThread.CurrentUICulture = !string.IsNullOrEmpty(value)
                                                        ? CultureInfo.CreateSpecificCulture(value)
                                                        : CultureInfo.CurrentCulture;
            // Makes every element default its Language to the UI culture instead of WPF's en-US.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.Name)));

            // Log for debugging
            ErrorLog.Default.WriteMessage(string.Format(CultureInfo.InvariantCulture, "UICulture: {0}, GeoID: {1}",
                                                        CultureInfo.CurrentUICulture,
                                                        CommonFunctions.GetUserGeoID(0x10)));
        }

        private static void InitTranscoder()
        {
            try
            {
                Transcoder.Initialize();
                ErrorLog.Default.WriteMessage("Transcoder initialized");
            }
            catch (Exception e)
            {
                // A transcoder failure is logged and startup continues without it.
                ErrorLog.Default.WriteError(e, "");
            }
        }
        #endregion Startup
    }
}
