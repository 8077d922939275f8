/*
 * Exercises the view models under the Photos and Videos pages on the shared model. The photo test
 * stages a picture on the stick, turns on picture import and runs a sync. It then checks the
 * import step's summary, the file in the image import folder and the library entry. The video test
 * builds one playlist with a video and one with only a song. It applies a saved selection to
 * LibraryViewModel's video playlists and checks which ones are listed and checked.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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
    /// Light's photo and video jobs, through the view models under the device window's Photos and
    /// Videos pages (the pages themselves keep WPF folder icons, which Mono can't load), on the
    /// real model with a mass-storage folder as the device.
    /// </summary>
    [Collection("Light")]
    public class LightMediaPageJobTests
    {
        private readonly LightFixture fixture;

        public LightMediaPageJobTests(LightFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void PhotosOnTheStickAreImportedByTheSyncWhenThePhotosPageAsksForIt()
        {
            string folder;
            // The callback writes pictures/beach.jpg, an 8 by 8 JPEG, into the staging folder for
            // the stick.
            IDevice stick = fixture.ConnectStick(out folder, staging =>
            {
                Directory.CreateDirectory(Path.Combine(staging, "pictures"));
                using (var picture = new Bitmap(8, 8))
                    picture.Save(Path.Combine(staging, "pictures", "beach.jpg"), ImageFormat.Jpeg);
            });
            // The Photos page's import box.
            stick.SyncSettings.ImportDevicePictures = true;
            var viewModel = new SyncViewModel(stick, new RelayCommand(() => { }), Dispatcher.CurrentDispatcher);

            // Sync runs on the pool while PumpUntil pumps this thread's dispatcher.
            Task.Run(() => viewModel.Sync());
            bool completed = LightSyncJobTests.PumpUntil(() => viewModel.IsSyncCompleted);
            viewModel.Cleanup();

            Assert.True(completed, "the window never showed the sync as done");
            SyncStepBase import = viewModel.SyncSteps[SyncStep.Import];
            Assert.NotNull(import);
            // One picture found gives the imported-result text followed by 1 Image.
            Assert.Equal(Properties.Resources.SyncResultImported + " 1 Image", import.Summary);
            Assert.False(import.IsFailed);
            // Copied into the photos import folder and listed in the library.
            string importFolder = fixture.Model.UserPreferences.GetLibrarySourcesFor(MediaType.Image)[0].Path;
            // beach*.jpg also matches a name with a suffix added, but exactly one such file must
            // exist.
            Assert.Single(Directory.GetFiles(importFolder, "beach*.jpg", SearchOption.AllDirectories));
            Assert.Contains(fixture.Model.MediaLibrary.GetFilteredMedia(new System.Predicate<IMedia>[] { media => media.Type == MediaType.Image }, null, null),
                media => Path.GetFileName(media.FileName) == "beach.jpg");
        }

        [Fact]
        public void VideosPageListsThePlaylistsHoldingVideosWithTheSavedChoiceChecked()
        {
            string clips = fixture.NewFolder("clips");
            string video = Path.Combine(clips, "trip.mp4");
            // The library takes a file for a video by its extension.
            File.WriteAllBytes(video, new byte[64]);
            // Both files enter the library, but only trip.mp4 counts as video.
            fixture.AddToLibrary(video, LightFixture.WriteMp3(clips, "v.mp3", "Not A Clip", "Clip Artist", "Clip Album"));
            var library = fixture.Model.MediaLibrary;
            IPlaylist withVideo = library.CreatePlaylist("Holiday Clips", MediaCollectionType.Playlist);
            withVideo.Media = library.GetFilteredMedia(new System.Predicate<IMedia>[] { media => media.Type == MediaType.Video }, null, null).ToList();
            withVideo.Save();
            IPlaylist songsOnly = library.CreatePlaylist("Clip Songs", MediaCollectionType.Playlist);
            songsOnly.Media = library.GetFilteredMedia(new System.Predicate<IMedia>[] { media => media.Title == "Not A Clip" }, null, null).ToList();
            songsOnly.Save();
            // The saved choice holds only the video playlist.
            var saved = new SyncSetting { Enabled = true };
            saved.SyncedPlayLists.Add(new SyncPlaylist(withVideo.Id));

            // The library view model the Videos page takes its list and count from.
            var viewModel = new LibraryViewModel(Dispatcher.CurrentDispatcher);
            var frame = new DispatcherFrame();
            // Initialized ends the frame pushed below, so PushFrame returns only once the view
            // model is ready.
            viewModel.Initialized += (sender, e) => frame.Continue = false;
            viewModel.Init();
            Dispatcher.PushFrame(frame);
            viewModel.VideoPlaylists.ApplySettings(saved.SyncedPlayLists);

            // At least one rather than exactly one, because the shared library may already hold
            // videos from other tests.
            Assert.True(viewModel.VideoCount >= 1);
            Assert.Contains("Holiday Clips", viewModel.VideoPlaylists.Select(item => item.Name));
            // A playlist with no video is left off the list.
            Assert.DoesNotContain("Clip Songs", viewModel.VideoPlaylists.Select(item => item.Name));
            // After ApplySettings, only the saved playlist is checked.
            Assert.Equal(new[] { withVideo.Id }, viewModel.VideoPlaylists.Where(item => item.IsSelected).Select(item => item.Id));
        }
    }
}
