using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Playback jobs (J07, J08): a playlist played from the sidebar, songs played from the Music
    /// view and the play queue and player the player bar and the media keys work on, through the
    /// program's Media Foundation player (the tests' App.config sets UseMFOnly).
    /// </summary>
    [Collection("Desktop")]
    public class PlaybackJobTests
    {
        private readonly DesktopFixture fixture;

        public PlaybackJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        private IPersistentMediaLibraryModel Library
        {
            get { return fixture.Model.MediaLibrary; }
        }

        [Fact]
        public void J07_PlayFromThePlaylistsContextMenu_PlaysThePlaylistInItsOrder()
        {
            JobSteps.WaitForLibrary(fixture);
            string folder = fixture.NewFolder("trip");
            IList<IMedia> songs = Library.AddFiles(new List<string>
            {
                DesktopFixture.WriteMp3(folder, "1.mp3", "Last stop", "Band", "Trip"),
                DesktopFixture.WriteMp3(folder, "2.mp3", "First stop", "Band", "Trip"),
            }, null).OrderBy(m => m.Title).Reverse().ToList();
            IPlaylist playlist = Library.CreatePlaylist("Trip", MediaCollectionType.Playlist);
            playlist.Media = songs;
            Library.UpdatePlaylist(playlist);

            SidebarLibraryController controller = ViewSteps.SelectNode(fixture, "librarymusicnodekey");
            PlayQueue queue = ViewSteps.Queue(fixture);
            List<string> played = new List<string>();
            queue.IndexChanged += (index, media) => { lock (played) played.Add(media == null ? null : media.Impl.Title); };

            // The playlist node's context menu, as a right click opens it, and its Play item.
            UltraTree tree = ViewSteps.Tree(controller);
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => tree.GetNodeByKey(playlist.Id)) != null), "the playlist is not in the sidebar");
            fixture.OnUi(() =>
            {
                JobSteps.Call(JobSteps.Field(controller, "sideBarLibraryView"), "ShowPlaylistItemNodeContextMenu", tree.GetNodeByKey(playlist.Id));
                tree.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == LanviRo.Desktop.Forms.Properties.Resources.PlayCaption).PerformClick();
            });

            // Each song plays to its end, then the next one; after the last nothing plays.
            Assert.True(DesktopFixture.WaitFor(() => { lock (played) return played.Count == 3; }), "the playlist did not play through");
            Assert.Equal(new[] { "Last stop", "First stop", null }, played);
        }

        /// <summary>
        /// A tagged MP3 of about twenty seconds: DesktopFixture's short one with more of its silent
        /// frames.
        /// </summary>
        private static string WriteLongMp3(string folder, string name, string title)
        {
            string path = DesktopFixture.WriteMp3(folder, name, title, "Long player", "Long play");
            byte[] bytes = File.ReadAllBytes(path);
            int audio = Enumerable.Range(0, bytes.Length - 2).First(i => bytes[i] == 0xFF && bytes[i + 1] == 0xFB && bytes[i + 2] == 0x90);
            using (FileStream stream = File.Create(path))
            {
                stream.Write(bytes, 0, audio);
                for (int i = 0; i < 760; i++)
                    stream.Write(bytes, audio, 417);
                stream.Write(bytes, audio, bytes.Length - audio);
            }
            return path;
        }

        private static bool IsPlaying(PlayQueue queue, IMedia song)
        {
            Media media = queue.Player.Media;
            return media != null && media.Impl.Id == song.Id && queue.Player.PlayState == PlayState.Playing;
        }

        [Fact]
        public void J08_SongsDoubleClickedInTheMusicView_PlayPauseSeekAndSkipOneSongAPressAsThePlayerBarAsks()
        {
            JobSteps.WaitForLibrary(fixture);
            string folder = fixture.NewFolder("long");
            IList<IMedia> songs = Library.AddFiles(new List<string>
            {
                WriteLongMp3(folder, "x.mp3", "Xylophone"),
                WriteLongMp3(folder, "y.mp3", "Yodel"),
                WriteLongMp3(folder, "z.mp3", "Zither"),
            }, null).ToList();
            Assert.True(MediaUtil.GetDuration(songs[0]).TotalSeconds > 15);

            ViewSteps.SelectNode(fixture, "librarymusicnodekey");
            PlayQueue queue = ViewSteps.Queue(fixture);
            PersistentLibraryController library = (PersistentLibraryController)fixture.Kernel.Get<IPersistentLibraryController>();
            IList<IMedia> listed = null;
            Assert.True(DesktopFixture.WaitFor(() =>
            {
                listed = fixture.OnUi(() => ((IEnumerable<IMedia>)JobSteps.Field(library, "mediaList")).ToList());
                return songs.All(song => listed.Any(m => m.Id == song.Id));
            }), "the Music view does not list the songs");
            int index = listed.IndexOf(listed.First(m => songs.Any(song => song.Id == m.Id)));

            // A double click on a song in the Music view, then on the next one while the first
            // plays: the queue and the player are on the second song at once.
            object libraryView = JobSteps.Field(library, "persistentLibraryView");
            Action<int> doubleClick = i => fixture.OnUi(() => typeof(LibraryViewBase).GetMethod("thumbnailViewer_OnViewMedia", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(libraryView, new object[] { libraryView, new ViewMediaEventArgs(listed, new List<IMedia>(), i) }));
            doubleClick(index);
            Assert.True(DesktopFixture.WaitFor(() => IsPlaying(queue, listed[index])), "the song does not play");
            doubleClick(index + 1);
            Assert.True(DesktopFixture.WaitFor(() => queue.CurrentIndex == index + 1), "the queue did not move to the second song");
            Assert.Equal(listed[index + 1].Id, queue.Player.Media.Impl.Id);
            Assert.True(DesktopFixture.WaitFor(() => IsPlaying(queue, listed[index + 1])), "the second song does not play");

            // Play/pause on the player bar (MediaPlayerController.TogglePlay), twice.
            queue.Player.TogglePlayPause();
            Assert.True(DesktopFixture.WaitFor(() => queue.Player.PlayState == PlayState.Paused), "the song does not pause");
            queue.Player.TogglePlayPause();
            Assert.True(DesktopFixture.WaitFor(() => queue.Player.PlayState == PlayState.Playing), "the song does not resume");

            // The slider dragged to the middle (MediaPlayerController.OnSeek).
            double middle = queue.Player.Duration / 2;
            queue.Player.Seek(middle);
            Assert.True(DesktopFixture.WaitFor(() => queue.Player.Time >= middle, 2000), "the song does not go on from the middle");

            // Next, then Previous, released on the player bar (MediaPlayerController.OnNextUp,
            // OnPreviousUp): one song each.
            queue.Next();
            Assert.Equal(index + 2, queue.CurrentIndex);
            Assert.True(DesktopFixture.WaitFor(() => IsPlaying(queue, listed[index + 2])), "the next song does not play");
            queue.Previous();
            Assert.Equal(index + 1, queue.CurrentIndex);
            Assert.True(DesktopFixture.WaitFor(() => IsPlaying(queue, listed[index + 1])), "the previous song does not play");
        }

        /// <summary>
        /// Next on a queue that repeats goes from the last song to the first, or stays on the one
        /// song repeated; a shuffled queue keeps the current song and plays every song once.
        /// </summary>
        [Fact]
        public void NextRepeatsTheQueueOrTheSong_AndAShuffledQueuePlaysEachSongOnce()
        {
            ViewSteps.SelectNode(fixture, "librarymusicnodekey");
            PlayQueue queue = ViewSteps.Queue(fixture);
            string folder = fixture.NewFolder("queue");
            List<IMedia> media = new[] { "One", "Two", "Three" }
                .Select(title => (IMedia)new FileMedia(DesktopFixture.WriteMp3(folder, title + ".mp3", title, "A", "B"))).ToList();
            queue.Shuffle = false;
            queue.PlayNextOnEndOfPresentation = false;
            queue.Load(media, folder, null);

            queue.RepeatMode = RepeatMode.RepeatQueue;
            queue.CurrentIndex = 2;
            queue.Next();
            Assert.Equal(0, queue.CurrentIndex);
            queue.RepeatMode = RepeatMode.RepeatSingle;
            queue.Next();
            Assert.Equal(0, queue.CurrentIndex);

            queue.RepeatMode = RepeatMode.NoRepeat;
            queue.CurrentIndex = 1;
            queue.Shuffle = true;
            Assert.Equal(1, queue.CurrentIndex);
            queue.Stop();
            List<int> visited = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                queue.Next();
                visited.Add(queue.CurrentIndex);
            }
            queue.Stop();
            queue.Shuffle = false;
            Assert.Equal(new[] { 0, 1, 2 }, visited.OrderBy(index => index));
        }
    }
}
