/*
 * Drives the device window's jobs the way the window would. Most tests build a view model on the
 * current thread's dispatcher, start its job, and then either pump a DispatcherFrame until an
 * event ends it or poll with LightFixture.WaitFor until background work shows. The shared
 * LightFixture supplies the model, new folders, songs written as MP3 files and a folder connected
 * as a stick. Tests in the "Light" collection share it and run one at a time. The sync test
 * instead listens on the SyncExecutor singleton and blocks on an event, unhooking its handler once
 * the wait ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using Xunit;

namespace LanviRo.Light.ViewModel.Tests
{
    /// <summary>
    /// Light's device window jobs, each through the view model code the window binds, on the real
    /// model with a mass-storage folder as the device.
    /// </summary>
    [Collection("Light")]
    public class ViewModelJobTests
    {
        /// <summary>
        /// Shared by every test in the collection, so library items added by one test are still
        /// there in the next; checks such as SongCount &gt;= 2 and Contains allow for that.
        /// </summary>
        private readonly LightFixture fixture;

        public ViewModelJobTests(LightFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void FirstStartWithPlaylistsOfAnEarlierVersionMigratesThemBeforeTheLaunch()
        {
            // Gives the onboarding a playlist in the library; the test expects IsMigrationRequired
            // to be set from it.
            fixture.Model.MediaLibrary.CreatePlaylist("Road Trip", MediaCollectionType.Playlist);
            bool launched = false;
            // The frame keeps the dispatcher pumping until RequestCloseWindow clears Continue, so
            // dispatcher work queued by ContinueCommand runs on this thread before the asserts.
            var frame = new DispatcherFrame();

            var viewModel = new OnBoardingViewModel(Dispatcher.CurrentDispatcher);
            viewModel.OnBoardingComplete += (sender, e) => launched = true;
            viewModel.RequestCloseWindow += (sender, e) => frame.Continue = false;
            // Read before any export choice is made: the command is expected to be disabled until
            // ExportTarget is set.
            bool canContinueUnchosen = viewModel.ContinueCommand.CanExecute(null);
            viewModel.ExportTarget = ExportTarget.NoExport;
            viewModel.ContinueCommand.Execute(null);
            // Returns only after RequestCloseWindow has fired, that is, after the whole continue
            // path has run.
            Dispatcher.PushFrame(frame);

            Assert.True(viewModel.IsWelcomeRequired);
            Assert.True(viewModel.IsMigrationRequired);
            Assert.False(canContinueUnchosen);
            Assert.True(launched);
            // By the time the window asked to close, OnBoardingComplete had been raised and the
            // migration had ended.
            Assert.False(viewModel.IsMigrating);
        }

        [Fact]
        public void DeviceWindowPieShowsTheStickStorage()
        {
            string folder;
            // The staging callback writes one MP3 into a music folder in the stick's staging
            // folder before the stick is connected.
            IDevice stick = fixture.ConnectStick(out folder,
                staging => LightFixture.WriteMp3(Path.Combine(staging, "music"), "on-stick.mp3", "On Stick", "Stick Artist", "Stick Album"));

            // The stick's catalog is read in the background after it arrives; the window redraws
            // the pie each time the device reports itself refreshed.
            Dictionary<string, double> usage = null;
            bool musicShown = LightFixture.WaitFor(() =>
            {
                // The pie is null until the catalog has been read; it is copied into a dictionary
                // so its keys and values can be checked after the wait.
                var pie = VMUtilities.ExtractVolumeUsage(stick);
                usage = pie == null ? null : pie.ToDictionary(slice => slice.Key, slice => slice.Value);
                // Polling stops only once the Music slice counts the song.
                return usage != null && usage["Music"] > 0;
            });

            Assert.True(musicShown, "the song on the stick was not counted");
            // The slices come in this fixed order; Videos is zero because the stick holds only a
            // song.
            Assert.Equal(new[] { "Music", "Pictures", "Videos", "Other", "Free" }, usage.Keys);
            Assert.Equal(0, usage["Videos"]);
            Assert.True(usage["Free"] > 0);
            // All slices, free space included, add up to the stick's capacity, compared with both
            // values rounded to no decimals.
            Assert.Equal(stick.TotalCapacity, usage.Values.Sum(), 0);
        }

        [Fact]
        public void MusicPageListsTheLibraryCategoriesWithTheSavedChoiceChecked()
        {
            string songs = fixture.NewFolder("songs");
            fixture.AddToLibrary(LightFixture.WriteMp3(songs, "a.mp3", "Alpha", "First Artist", "First Album"),
                                 LightFixture.WriteMp3(songs, "b.mp3", "Beta", "Second Artist", "Second Album"));
            // The saved choice names one artist by id; only that artist should come out checked.
            var saved = new SyncSetting { Enabled = true };
            saved.SyncedArtists.Add(new SyncPlaylist("Second Artist"));

            var viewModel = new LibraryViewModel(Dispatcher.CurrentDispatcher);
            var frame = new DispatcherFrame();
            // Init ends by raising Initialized, which stops the frame; pumping lets any dispatcher
            // work it queued run on this thread.
            viewModel.Initialized += (sender, e) => frame.Continue = false;
            viewModel.Init();
            Dispatcher.PushFrame(frame);
            // Applied after initialization, when Artists holds the library's artists to check
            // against.
            viewModel.Artists.ApplySettings(saved.SyncedArtists);

            Assert.True(viewModel.IsInitialized);
            Assert.True(viewModel.SongCount >= 2);
            Assert.Contains("First Artist", viewModel.Artists.Select(item => item.Name));
            Assert.Equal(new[] { "Second Artist" }, viewModel.Artists.Where(item => item.IsSelected).Select(item => item.Id));
            // HeaderCount reads as checked of listed, here "1 of" the number of artists the shared
            // library holds.
            Assert.Equal("1 of " + viewModel.Artists.Count, viewModel.Artists.HeaderCount);
            Assert.Contains("Second Album", viewModel.Albums.Select(item => item.Name));
        }

        [Fact]
        public async Task SyncOfTheStickEndsWithASuccessReport()
        {
            string songs = fixture.NewFolder("synced");
            fixture.AddToLibrary(LightFixture.WriteMp3(songs, "s.mp3", "Synced", "Sync Artist", "Sync Album"));
            string folder;
            IDevice stick = fixture.ConnectStick(out folder);
            // Audio sync is limited to the one artist whose song was just added.
            stick.SyncSettings.AudioSetting.Enabled = true;
            stick.SyncSettings.AudioSetting.SyncedArtists.Add(new SyncPlaylist("Sync Artist"));
            SyncResultEventArgs result = null;
            var done = new ManualResetEventSlim();
            // Called on whatever thread finishes the sync; the event lets the test wait with a
            // timeout instead of polling.
            EventHandler<SyncResultEventArgs> onCompleted = (sender, e) => { result = e; done.Set(); };
            SyncExecutor.Instance.SyncCompleted += onCompleted;

            // Started off the test thread: the sync command reports back through the
            // synchronization context it is built on, and xunit's would wait for that report.
            await Task.Run(() => SyncExecutor.Instance.Sync(stick));
            // Waits up to a minute; a timeout returns false, which fails the assert below instead
            // of throwing.
            bool completed = done.Wait(60000);
            // Unhooked before asserting, so a failing assert leaves no handler on the shared
            // executor.
            SyncExecutor.Instance.SyncCompleted -= onCompleted;

            Assert.True(completed, "the sync did not complete");
            Assert.Equal(Properties.Resources.SyncResultSuccess, SyncViewModel.MessageFromSyncResult(result.EngineResult));
            // Exactly one MP3 ends up on the stick: the stick was connected without staging, so
            // the synced song is the only one.
            Assert.Single(Directory.GetFiles(folder, "*.mp3", SearchOption.AllDirectories));
        }
    }
}
