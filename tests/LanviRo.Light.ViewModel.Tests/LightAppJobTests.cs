using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using LanviRo.Light.Command;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Light.ViewModel.Tests
{
    /// <summary>
    /// Light's tray menu jobs, each through the view model the tray menu item runs, on the real
    /// model.
    /// </summary>
    [Collection("Light")]
    public class LightAppJobTests
    {
        private readonly LightFixture fixture;

        public LightAppJobTests(LightFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CheckForUpdatesOffersTheVersionTheUpdateServerAnnounces()
        {
            var server = new WebServer();
            string site = server.BaseUri;
            server.Add("light.xml", null, "<update><version>99.1.0.0</version><installer>" + site + "setup.exe</installer>"
                + "<release_notes>" + site + "notes.html</release_notes></update>");
            // The update server's address is the command assembly's user setting.
            var settings = (ApplicationSettingsBase)typeof(CheckForUpdateCommand).Assembly
                .GetType("LanviRo.Light.Command.Properties.Settings").GetProperty("Default").GetValue(null, null);
            settings["UpgradeCheckUrl"] = site + "light.xml";
            bool windowShown = false;
            var viewModel = new UpgradeViewModel(Dispatcher.CurrentDispatcher);
            viewModel.ShowWindowCommand = new RelayCommand(() => windowShown = true);
            viewModel.ShowBalloonCommand = new RelayCommand<object>(args => { });

            // The tray menu item runs a forced check (no parameter).
            viewModel.CheckUpgradeCommand.Execute(null);
            bool offered = LightSyncJobTests.PumpUntil(() => windowShown, 30000);
            server.Dispose();

            Assert.True(offered, "no upgrade window");
            Assert.Equal(string.Format(Properties.Resources.UpgradeDescription, "99.1.0.0"), viewModel.Description);
            Assert.Equal(new Uri(site + "notes.html"), viewModel.ReleaseNotesUri);
            Assert.Equal(site + "setup.exe", viewModel.StartUpgradeCommand.UpgraderUrl);
            Assert.Null(viewModel.Error);
        }

        [Fact]
        public void LogAirSyncMenuItemTogglesTheLogDomainAndSavesIt()
        {
            var viewModel = new DiagnosticsViewModel(Dispatcher.CurrentDispatcher);
            bool before = viewModel.IsDntpLogging;

            viewModel.LogDntpCommand.Execute(null);
            bool after = viewModel.IsDntpLogging;
            uint saved = fixture.Model.UserPreferences.LogDomains;
            viewModel.LogDntpCommand.Execute(null);

            Assert.Equal(!before, after);
            Assert.Equal(after, (saved & (uint)ErrorDomain.DntpCollect) != 0);
            Assert.Equal(before, viewModel.IsDntpLogging);
        }

        [Fact]
        public void BackgroundLibraryUpdateAtLaunchReportsTheLibraryReady()
        {
            bool ready = false;
            string error = null;
            var observer = new LibraryObserver(Dispatcher.CurrentDispatcher);
            observer.LibraryReady += (sender, e) => ready = true;
            observer.Start(new BalloonErrorCommand((title, message) => error = message));

            // The launch's DatabaseUpdater runs UpdateDatabaseCommand, whose body also names a WPF
            // message box and so can't be compiled under Mono: the library update it runs is
            // started here as it starts it, on a pool thread.
            Task.Run(() => ((PersistentMediaLibraryModel)fixture.Model.MediaLibrary).UpdateDatabase());
            bool reported = LightSyncJobTests.PumpUntil(() => ready);
            observer.Cleanup();

            Assert.True(reported, "the library was never reported ready");
            Assert.Null(error);
        }

        [Fact]
        public void LibraryLoadedBeforeTheTrayStartsIsReportedReady()
        {
            bool ready = false;
            var observer = new LibraryObserver(Dispatcher.CurrentDispatcher);
            observer.LibraryReady += (sender, e) => ready = true;

            // The fixture's launch update has loaded the library already.
            observer.Start(new BalloonErrorCommand((title, message) => { }));
            bool reported = LightSyncJobTests.PumpUntil(() => ready);
            observer.Cleanup();

            Assert.True(reported, "the loaded library was never reported ready");
        }
    }
}
