using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using LanviRo.Light.Command;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.SyncEngine;
using Xunit;

namespace LanviRo.Light.ViewModel.Tests
{
    /// <summary>
    /// Light's sync jobs, each through the view model its device window or tray menu binds, on the
    /// real model with a mass-storage folder as the device.
    /// </summary>
    [Collection("Light")]
    public class LightSyncJobTests
    {
        private readonly LightFixture fixture;

        public LightSyncJobTests(LightFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Runs the test thread's dispatcher, where the view models post what the engine threads
        /// report, until the condition holds. It runs without pause, as an idle window's dispatcher
        /// does: the steps take the engine's results only from when their post has run. Its own
        /// post has the view models' priority: Mono's dispatcher marks which priorities hold posts
        /// under a lock per priority, so a post of another thread at another priority can go unmarked
        /// and never run.
        /// </summary>
        internal static bool PumpUntil(Func<bool> condition, int timeoutMilliseconds = 60000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
            }
            return true;
        }

        [Fact]
        public void SyncButtonRunsTheSyncAndTheWindowShowsItsStepsAndResults()
        {
            string songs = fixture.NewFolder("window-sync");
            fixture.AddToLibrary(LightFixture.WriteMp3(songs, "w.mp3", "Windowed", "Window Artist", "Window Album"));
            string folder;
            IDevice stick = fixture.ConnectStick(out folder);
            stick.SyncSettings.AudioSetting.Enabled = true;
            stick.SyncSettings.AudioSetting.SyncedArtists.Add(new SyncPlaylist("Window Artist"));
            var viewModel = new SyncViewModel(stick, new RelayCommand(() => { }), Dispatcher.CurrentDispatcher);
            string startLabel = viewModel.UserAction.Label;

            // Pressed off the test thread: the sync command reports through the synchronization
            // context it is built on, and xunit's would wait for that report.
            Task.Run(() => viewModel.Sync());
            bool completed = PumpUntil(() => viewModel.IsSyncCompleted);
            viewModel.Cleanup();

            Assert.True(completed, "the window never showed the sync as done");
            Assert.Equal(Properties.Resources.SyncActionStart, startLabel);
            Assert.Equal(Properties.Resources.SyncActionDone, viewModel.UserAction.Label);
            Assert.Equal(Properties.Resources.SyncResultSuccess, viewModel.StatusMessage);
            SyncStepBase addition = viewModel.SyncSteps[SyncStep.Addition];
            Assert.NotNull(addition);
            Assert.Equal(new[] { "Windowed, Window Artist" }, addition.Successes.OfType<SyncResultItemBase>().Select(item => item.Name));
            Assert.False(addition.AnyFailed);
            Assert.Single(Directory.GetFiles(folder, "*.mp3", SearchOption.AllDirectories));
        }

        [Fact]
        public void SongGoneFromDiskIsListedAsNotWrittenWithItsHelpPage()
        {
            string songs = fixture.NewFolder("gone-sync");
            string song = LightFixture.WriteMp3(songs, "g.mp3", "Gone", "Gone Artist", "Gone Album");
            fixture.AddToLibrary(song);
            File.Delete(song);
            string folder;
            IDevice stick = fixture.ConnectStick(out folder);
            stick.SyncSettings.AudioSetting.Enabled = true;
            stick.SyncSettings.AudioSetting.SyncedArtists.Add(new SyncPlaylist("Gone Artist"));
            var viewModel = new SyncViewModel(stick, new RelayCommand(() => { }), Dispatcher.CurrentDispatcher);

            Task.Run(() => viewModel.Sync());
            bool completed = PumpUntil(() => viewModel.IsSyncCompleted);
            viewModel.Cleanup();

            Assert.True(completed, "the window never showed the sync as done");
            Assert.Equal(Properties.Resources.SyncResultFailed, viewModel.StatusMessage);
            SyncResultItemBase failed = viewModel.SyncSteps[SyncStep.Addition].Fails.OfType<SyncResultItemBase>().Single();
            Assert.Equal("Gone, Gone Artist", failed.Name);
            Assert.Equal(Properties.Resources.SyncExUnableToWriteFile, failed.ErrorMessage);
            Assert.Equal("020", failed.ErrorUrl);
            Assert.IsType<NavigateFaqUrlCommand>(failed.OpenLinkCommand);
        }

        [Fact]
        public void ResetSyncInfoDeletesTheStickSyncFilesAndSaysForHowManyDevices()
        {
            string folder;
            IDevice stick = fixture.ConnectStick(out folder);
            string data = CommonFunctions.GetUserDesktopAppDataPath();
            Directory.CreateDirectory(data);
            string[] files =
            {
                Synchronizer.GetSyncPlanFilePath(data, stick.MediaRepository),
                Synchronizer.GetSyncResultFilePath(data, stick.MediaRepository),
                Synchronizer.GetDatabaseFilePath(data, stick.MediaRepository),
            };
            foreach (string file in files)
                File.WriteAllText(file, "earlier sync");
            BalloonEventArgs balloon = null;
            var viewModel = new DiagnosticsViewModel(Dispatcher.CurrentDispatcher);
            viewModel.ShowAlert = new RelayCommand<object>(args => balloon = (BalloonEventArgs)args);

            viewModel.ResetSyncInfoCommand.Execute(null);
            bool shown = PumpUntil(() => balloon != null);

            Assert.True(shown, "no balloon after the reset");
            Assert.All(files, file => Assert.False(File.Exists(file)));
            Assert.Equal(string.Format(Properties.Resources.DiagnosticsSyncInfoDeleted, fixture.Model.DeviceManager.ConnectedDevices.Count()), balloon.Message);
        }
    }
}
