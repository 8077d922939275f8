/*
 * Drives a playlist conflict through SyncViewModel on the shared model. A first sync puts a
 * two-song playlist on the stick. The library then drops a song while the stick's copy is
 * reordered, so the second sync asks which side wins. The test picks the device side through the
 * conflict panel and checks that the library's playlist takes the stick's order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Light.ViewModel.Tests
{
    /// <summary>
    /// Light's playlist conflict job, through the device window's sync view model and the conflict
    /// panel it shows, on the real model with a mass-storage folder as the device.
    /// </summary>
    [Collection("Light")]
    public class LightConflictJobTests
    {
        private readonly LightFixture fixture;

        public LightConflictJobTests(LightFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds the view model with a no-op command on this thread's dispatcher and starts Sync
        /// on the thread pool. PumpUntil on this thread can then deliver the dispatcher work that
        /// the sync posts.
        /// </summary>
        private static SyncViewModel StartSync(IDevice stick)
        {
            var viewModel = new SyncViewModel(stick, new RelayCommand(() => { }), Dispatcher.CurrentDispatcher);
            // Pressed off the test thread, as in the sync job's test.
            Task.Run(() => viewModel.Sync());
            return viewModel;
        }

        [Fact]
        public void PlaylistChangedOnTheStickAndInTheLibraryIsAskedAboutAndTheStickSideWins()
        {
            string songs = fixture.NewFolder("conflict");
            fixture.AddToLibrary(LightFixture.WriteMp3(songs, "c1.mp3", "Up", "Conflict Artist", "Conflict Album"),
                                 LightFixture.WriteMp3(songs, "c2.mp3", "Down", "Conflict Artist", "Conflict Album"));
            IPlaylist mix = fixture.Model.MediaLibrary.CreatePlaylist("Both Ways", MediaCollectionType.Playlist);
            // Single throws unless each title matches exactly one library item, so these titles
            // must not be reused by other tests on the shared fixture.
            mix.Media = new[] { "Up", "Down" }.Select(title => fixture.Model.MediaLibrary.GetFilteredMedia(
                new System.Predicate<IMedia>[] { media => media.Title == title }, null, null).Single()).ToList();
            mix.Save();
            string folder;
            IDevice stick = fixture.ConnectStick(out folder);
            // The stick syncs audio and holds this playlist, so the first sync copies the playlist
            // over.
            stick.SyncSettings.AudioSetting.Enabled = true;
            stick.SyncSettings.AudioSetting.SyncedPlayLists.Add(new SyncPlaylist(mix.Id));
            SyncViewModel first = StartSync(stick);
            Assert.True(LightSyncJobTests.PumpUntil(() => first.IsSyncCompleted), "the first sync did not end");
            first.Cleanup();

            // The library drops a song; the stick's copy of the playlist is reordered.
            mix.Media = new List<IMedia> { mix.Media[0] };
            mix.Save();
            // Found by name in the stick's own repository: this is the copy the first sync wrote.
            IPlaylist onStick = stick.MediaRepository.Playlists.Single(playlist => playlist.Name == "Both Ways");
            onStick.Media = new List<IMedia> { onStick.Media[1], onStick.Media[0] };
            onStick.Save();
            SyncViewModel viewModel = StartSync(stick);
            // Stops pumping as soon as a conflict panel appears or the sync ends without one.
            bool asked = LightSyncJobTests.PumpUntil(() => viewModel.ConflictVM != null || viewModel.IsSyncCompleted);
            ConflictResolutionViewModel panel = viewModel.ConflictVM;
            Assert.True(asked && panel != null, "no conflict was shown");
            // Read before resolving, because ConflictVM is null afterwards.
            string reason = panel.Reason;
            panel.Resolution = Resolution.UseDevice;
            panel.ResolveCommand.Execute(null);
            bool completed = LightSyncJobTests.PumpUntil(() => viewModel.IsSyncCompleted);
            viewModel.Cleanup();

            Assert.True(completed, "the sync did not end after the conflict was resolved");
            Assert.StartsWith("Playlist \"Both Ways\" has been modified in iTunes and on " + stick.Name, reason);
            Assert.Null(viewModel.ConflictVM);
            // The device side wins: the library playlist becomes Down, Up, which brings back the
            // song the library had dropped.
            Assert.Equal(new[] { "Down", "Up" }, fixture.Model.MediaLibrary.GetPlaylist(mix.Id).Media.Select(media => media.Title));
        }
    }
}
