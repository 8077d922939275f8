/*
 * Drives the desktop program end to end through the device jobs. A stick is plugged and its
 * sidebar node and sync page are checked; playlists are ticked and synced; songs are dragged onto
 * and off the stick and deleted from it; and sync errors are listed. Every test shares the
 * DesktopFixture of the "Desktop" collection, touches controls only through fixture.OnUi and waits
 * with DesktopFixture.WaitFor, and JobSteps reaches private controls and handlers by name. Connect
 * records the plugged device in a field so that Dispose can unplug it whatever the test did, and a
 * test that replugs must store the new device there too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Views;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// The device jobs (J14-J19, J23) from the sidebar's device nodes, the device's sync page and
    /// drops on the sidebar, on a folder that stands for a USB player.
    /// </summary>
    [Collection("Desktop")]
    public class DeviceJobTests : IDisposable
    {
        /// <summary>
        /// The desktop host that the collection's tests share, so library items and playlists made
        /// by earlier tests are still there when a test runs.
        /// </summary>
        private readonly DesktopFixture fixture;
        /// <summary>
        /// The device plugged by the running test, or null while none is.
        /// </summary>
        private IDevice stick;

        /// <summary>
        /// xUnit builds this class again for each test, so the context reset and DeviceSteps.Start
        /// run before every test.
        /// </summary>
        public DeviceJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
            // Commands keep an open operation on the context they are made on.
            SynchronizationContext.SetSynchronizationContext(null);
            DeviceSteps.Start(fixture);
        }

        /// <summary>
        /// Each test's stick is pulled out at its end.
        /// </summary>
        public void Dispose()
        {
            // A test that never calls Connect leaves stick null, and then nothing is unplugged.
            if (stick != null)
                DeviceSteps.Unplug(fixture, stick);
        }

        /// <summary>
        /// fill is passed on to DeviceSteps.ConnectStick; ConnectWithSong uses it to write an mp3
        /// into the music subfolder of the path it receives.
        /// </summary>
        private IDevice Connect(out string folder, Action<string> fill = null)
        {
            // Kept in the field so that Dispose can unplug the stick even when a later assertion
            // fails.
            stick = DeviceSteps.ConnectStick(fixture, out folder, fill);
            return stick;
        }

        private SyncDeviceView SyncPage
        {
            // Fails the test when the current view is anything other than the sync page.
            get { return Assert.IsType<SyncDeviceView>(DeviceSteps.CurrentView(fixture)); }
        }

        /// <summary>
        /// Presses the sync page's Sync button and waits until the page shows a result.
        /// </summary>
        private string PressSync()
        {
            SyncDeviceView page = SyncPage;
            Button sync = (Button)JobSteps.Field(page, "syncButton");
            LinkLabel result = (LinkLabel)JobSteps.Field(page, "showSyncResultsLink");
            // Sync is pressed only once the button is enabled. The second wait needs the result
            // link visible and the button enabled again, so the sync has finished and the link's
            // text gives the outcome: Resources.SuccessfullySynced or Resources.SyncErrors in
            // these tests.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => sync.Enabled)), "the Sync button is off");
            fixture.OnUi(() => sync.PerformClick());
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => result.Visible && sync.Enabled)), "the sync did not end");
            return fixture.OnUi(() => result.Text);
        }

        [Fact]
        public void J14_StickInAtTheStartIsListedWithItsSyncPage()
        {
            // DeviceSteps.Start, run by the constructor, starts the desktop with a stick in.
            Assert.True(DeviceSteps.StartStickShown, "the stick in at the start is not listed with its sync page within 30 s");
        }

        [Fact]
        public void J14_ConnectedStickIsListedWithItsSyncPageAndGettingStartedStaysInTheSidebar()
        {
            string folder;
            Connect(out folder);

            // The stick's node is expected to hold Music, Pictures and Videos in that order; the
            // J19 test relies on Music being the first child.
            UltraTreeNode node = DeviceSteps.DeviceNode(fixture, stick);
            Assert.Equal(new[] { Resources.MusicCaption, Resources.PicturesCaption, Resources.VideosCaption },
                fixture.OnUi(() => node.Nodes.Cast<UltraTreeNode>().Select(n => n.Text).ToArray()));
            Assert.True(DesktopFixture.WaitFor(() => DeviceSteps.CurrentView(fixture) is SyncDeviceView), "the stick's sync page is not shown");

            UltraTree tree = DeviceSteps.Tree(fixture);
            // Selecting the Getting started node must still switch the view, which shows the node
            // is still in the sidebar after the stick was added.
            DeviceSteps.Select(fixture, fixture.OnUi(() => tree.GetNodeByKey("gettingstarteddevicesnodekey")));
            Assert.IsAssignableFrom<LanviRo.GettingStarted.GettingStartedControl>(DeviceSteps.CurrentView(fixture));
        }

        /// <summary>
        /// The stick's sync page with music on and only the playlists given ticked, or "All music"
        /// when none is given.
        /// </summary>
        private SyncDeviceView ShowSyncPageWithPlaylists(params IPlaylist[] ticked)
        {
            // Selecting the device node opens its sync page.
            DeviceSteps.Select(fixture, DeviceSteps.DeviceNode(fixture, stick));
            SyncDeviceView page = SyncPage;
            ISyncDeviceView view = page;
            UltraTree music = (UltraTree)JobSteps.Field(page, "musicContentTree");
            // Waits until the music tree has a node keyed by each ticked playlist's Id. With no
            // playlist ticked, the condition holds at once.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => ticked.All(p => music.Nodes.Exists(p.Id)))), "the page does not list the playlists");
            // Set on the UI thread: music on, All music only when nothing is ticked, then the
            // ticks themselves through ISyncDeviceView.
            fixture.OnUi(() =>
            {
                page.MusicSettingEnabled = true;
                page.SyncAllMusic = ticked.Length == 0;
                view.CheckMusicPlaylists(ticked.Select(p => p.Id).ToList());
            });
            return page;
        }

        private static string[] SongsOn(string folder)
        {
            // Searches the stick's music folder and its subfolders and returns bare file names, so
            // songs filed under artist and album folders count too.
            return Directory.GetFiles(Path.Combine(folder, "music"), "*.mp3", SearchOption.AllDirectories).Select(Path.GetFileName).ToArray();
        }

        [Fact]
        public void J15_SyncButtonCopiesTheChosenPlaylistToTheStickAndItsDatabase()
        {
            string songs = fixture.NewFolder("j15");
            // Titles are unique to the test, because library items from earlier tests stay in the
            // shared library and the lookups below go by title.
            IList<IMedia> added = DeviceSteps.AddToLibrary(fixture, DesktopFixture.WriteMp3(songs, "a.mp3", "Synced Song", "Sync Artist", "Sync Album"));
            IPlaylist playlist = DeviceSteps.NewPlaylist(fixture, "J15 list", added);
            string folder;
            Connect(out folder);
            ShowSyncPageWithPlaylists(playlist);

            // One song in the playlist should give exactly a.mp3 on the stick, the success text,
            // and the song's title in the stick's own database.
            string result = PressSync();
            Assert.Equal(new[] { "a.mp3" }, SongsOn(folder));
            Assert.Equal(Resources.SuccessfullySynced, result);
            Assert.Contains(stick.MediaRepository.Media, media => media.Title == "Synced Song");
        }

        [Fact]
        public void J15_SecondSyncRemovesTheSongThatLeftThePlaylist()
        {
            string songs = fixture.NewFolder("trip");
            IList<IMedia> added = DeviceSteps.AddToLibrary(fixture, DesktopFixture.WriteMp3(songs, "alpha.mp3", "Alpha", "Artist One", "First Album"),
                DesktopFixture.WriteMp3(songs, "bravo.mp3", "Bravo", "Artist One", "First Album"),
                DesktopFixture.WriteMp3(songs, "charlie.mp3", "Charlie", "Artist One", "First Album"));
            // The playlist first holds Alpha and Bravo. After the first sync it is refilled with
            // Bravo and Charlie, so the second sync must add charlie.mp3 and remove Alpha from
            // both the folder and the database.
            IPlaylist playlist = DeviceSteps.NewPlaylist(fixture, "Road trip", added.Where(media => media.Title != "Charlie").ToList());
            string folder;
            Connect(out folder);
            ShowSyncPageWithPlaylists(playlist);
            PressSync();
            DeviceSteps.Fill(fixture, playlist, added.Where(media => media.Title != "Alpha").ToList());

            string result = PressSync();
            Assert.Equal(new[] { "bravo.mp3", "charlie.mp3" }, SongsOn(folder).OrderBy(name => name));
            Assert.DoesNotContain(stick.MediaRepository.Media, media => media.Title == "Alpha");
            Assert.Equal(Resources.SuccessfullySynced, result);
        }

        [Fact]
        public void J15_SyncOnConnectSyncsTheStickByItselfAndTheNextPlugBringsThePlaylistsNewSong()
        {
            string songs = fixture.NewFolder("onconnect");
            IList<IMedia> added = DeviceSteps.AddToLibrary(fixture, DesktopFixture.WriteMp3(songs, "go.mp3", "Go", "Road Artist", "Road Album"),
                DesktopFixture.WriteMp3(songs, "drive.mp3", "Drive", "Road Artist", "Road Album"),
                DesktopFixture.WriteMp3(songs, "arrive.mp3", "Arrive", "Road Artist", "Road Album"));
            // The playlist starts with Go and Drive; the third song, Arrive, joins it only before
            // the replug.
            IPlaylist playlist = DeviceSteps.NewPlaylist(fixture, "On connect trip", added.Take(2).ToList());
            WithSyncOnConnect(synced =>
            {
                string folder;
                Connect(out folder);
                // A count of 1 is the sync made on the first plug.
                Assert.True(DesktopFixture.WaitFor(() => synced() == 1), "the new stick did not sync by itself");
                // The stick's saved music is the playlist (the page still shows the first plug's
                // settings), which then gets a third song.
                stick.SyncSettings.AudioSetting.Enabled = true;
                stick.SyncSettings.AudioSetting.SyncedPlayLists.Add(new SyncPlaylist(playlist.Id));
                // The save runs through Task.Run and is waited for before the playlist is refilled
                // and the stick unplugged, so the saved settings are in place for the replug.
                Task.Run(() => new SaveSyncSettingCommand(stick).Execute()).Wait();
                DeviceSteps.Fill(fixture, playlist, added);
                DeviceSteps.Unplug(fixture, stick);

                // Plug returns a new device for the same folder, and it replaces stick so that
                // Dispose unplugs it.
                stick = DeviceSteps.Plug(fixture, folder);

                // A count of 2 is the sync on the replug, which must copy all three songs.
                Assert.True(DesktopFixture.WaitFor(() => synced() == 2), "the stick did not sync when it was plugged again");
                Assert.Equal(new[] { "arrive.mp3", "drive.mp3", "go.mp3" }, SongsOn(folder).OrderBy(name => name));
            });
        }

        [Fact]
        public void J15_SyncOnConnectWithNoPlaylistInTheLoadedLibrarySyncsTheStick()
        {
            // A loaded library without playlists: the stick takes all its music.
            foreach (IPlaylist playlist in fixture.Model.MediaLibrary.GetFilteredPlaylists(null, null))
                playlist.Delete();
            // Every playlist of the shared library is deleted first; the wait makes sure the
            // deletion is seen before the stick is plugged.
            Assert.True(DesktopFixture.WaitFor(() => fixture.Model.MediaLibrary.GetFilteredPlaylists(null, null).Count == 0), "the playlists were not deleted");
            WithSyncOnConnect(synced =>
            {
                string folder;
                Connect(out folder);
                // Only the sync itself is checked here, not which files arrive.
                Assert.True(DesktopFixture.WaitFor(() => synced() == 1), "the new stick did not sync by itself");
            });
        }

        /// <summary>
        /// Runs the steps with sync on connect, the preference's default, turned on; they read how
        /// many syncs have completed since.
        /// </summary>
        private void WithSyncOnConnect(Action<Func<int>> steps)
        {
            SyncExecutor executor = fixture.Kernel.Get<SyncExecutor>();
            int synced = 0;
            // The handler counts with Interlocked and the steps read the count with Volatile.Read,
            // because SyncCompleted may be raised on a thread other than the test's.
            EventHandler<SyncResultEventArgs> completed = (sender, e) => Interlocked.Increment(ref synced);
            executor.SyncCompleted += completed;
            // False turns sync on connect on. The finally block detaches the handler and sets the
            // preference back to true even when an assertion inside the steps throws.
            fixture.Model.UserPreferences.DontSyncOnAppStart = false;
            try
            {
                steps(() => Volatile.Read(ref synced));
            }
            finally
            {
                executor.SyncCompleted -= completed;
                fixture.Model.UserPreferences.DontSyncOnAppStart = true;
            }
        }

        [Fact]
        public void J16_OnlyTheTickedPlaylistSyncs()
        {
            string songs = fixture.NewFolder("j16");
            IList<IMedia> added = DeviceSteps.AddToLibrary(fixture,
                DesktopFixture.WriteMp3(songs, "in.mp3", "Chosen", "Choice Artist", "Choice Album"),
                DesktopFixture.WriteMp3(songs, "out.mp3", "Left Out", "Other Artist", "Other Album"));
            IPlaylist chosen = DeviceSteps.NewPlaylist(fixture, "Chosen list", added.Where(m => m.Title == "Chosen").ToList());
            // A second playlist holds the other song but is left unticked. Only in.mp3 may reach
            // the stick, and the stick's saved settings must name only the chosen playlist.
            DeviceSteps.NewPlaylist(fixture, "Other list", added.Where(m => m.Title == "Left Out").ToList());
            string folder;
            Connect(out folder);
            ShowSyncPageWithPlaylists(chosen);

            PressSync();
            Assert.Equal(new[] { "in.mp3" }, SongsOn(folder));
            Assert.Equal(new[] { chosen.Id }, stick.SyncSettings.AudioSetting.SyncedPlayLists.Select(p => p.Id));
        }
    
        [Fact]
        public void J16_AllMusicCopiesEverySongOfTheLibrary()
        {
            string songs = fixture.NewFolder("all");
            DeviceSteps.AddToLibrary(fixture, DesktopFixture.WriteMp3(songs, "first.mp3", "First", "All Artist", "All Album"),
                DesktopFixture.WriteMp3(songs, "second.mp3", "Second", "All Artist", "All Album"));
            string folder;
            Connect(out folder);
            ShowSyncPageWithPlaylists();

            PressSync();
            // The expected list is every audio item of the shared library whose file still exists,
            // because earlier tests may have left items and J23 deletes a song's file after adding
            // it. Both lists are compared by file name in sorted order.
            IEnumerable<IMedia> library = fixture.Model.MediaLibrary.GetFilteredMedia(new Predicate<IMedia>[] { media => media.Type == MediaType.Audio && File.Exists(media.Location.LocalPath) }, null, null);
            Assert.Equal(library.Select(media => Path.GetFileName(media.Location.LocalPath)).OrderBy(name => name), SongsOn(folder).OrderBy(name => name));
        }

        [Fact]
        public void J16_WithOptimizeAudioOnTheGenericProfileTakesLibraryMp3sAsTheyAre()
        {
            string songs = fixture.NewFolder("optimize");
            string[] files = { DesktopFixture.WriteMp3(songs, "tune one.mp3", "tune one", "optimize artist", "optimize album"),
                DesktopFixture.WriteMp3(songs, "tune two.mp3", "tune two", "optimize artist", "optimize album") };
            IPlaylist playlist = DeviceSteps.NewPlaylist(fixture, "Optimize list", DeviceSteps.AddToLibrary(fixture, files));
            string folder;
            Connect(out folder);
            // The stick's settings as Light saves them with "Optimize audio" on, synced as the sidebar's
            // sync on connect syncs them (the sync page's Sync button puts settings of its own first).
            SyncSettings settings = new SyncSettings { TranscodeMusic = true };
            settings.AudioSetting.Enabled = true;
            settings.AudioSetting.SyncedPlayLists.Add(new SyncPlaylist(playlist.Id));
            stick.SyncSettings = settings;
            SyncExecutor executor = fixture.Kernel.Get<SyncExecutor>();
            bool done = false;
            EventHandler<SyncResultEventArgs> completed = (sender, e) => done = true;
            executor.SyncCompleted += completed;

            // The sync is started on the UI thread and ends with SyncCompleted. The copies are
            // then compared byte for byte at music/artist/album/name, and no .mpg file may appear
            // anywhere on the stick.
            fixture.OnUi(() => executor.Sync(stick));

            Assert.True(DesktopFixture.WaitFor(() => done), "the sync did not end");
            executor.SyncCompleted -= completed;
            foreach (string file in files)
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(folder, "music", "optimize artist", "optimize album", Path.GetFileName(file))));
            Assert.Empty(Directory.GetFiles(folder, "*.mpg", SearchOption.AllDirectories));
        }

        [Fact]
        public void J17_SongsDroppedOnTheSticksNodeAreCopiedToIt()
        {
            string songs = fixture.NewFolder("j17");
            IList<IMedia> added = DeviceSteps.AddToLibrary(fixture, DesktopFixture.WriteMp3(songs, "dragged.mp3", "Dragged", "Drag Artist", "Drag Album"));
            string folder;
            Connect(out folder);
            // The library view's drag puts the dragged songs on the program's clipboard.
            string key = fixture.Kernel.Get<IDTClipboard>().CopyMediaItems(added);

            // Dropping the clipboard key on the device node should copy the file to the stick. A
            // separate wait checks that the stick's database lists the song.
            DeviceSteps.Drop(fixture, DeviceSteps.DeviceNode(fixture, stick), key);

            Assert.True(DesktopFixture.WaitFor(() => SongsOn(folder).Contains("dragged.mp3")), "the song was not copied");
            Assert.True(DesktopFixture.WaitFor(() => stick.MediaRepository.Media.Any(media => media.Title == "Dragged")), "the stick's database does not list it");
        }

        /// <summary>
        /// A stick that holds one song in its music folder, once its database lists the song.
        /// </summary>
        private IMedia ConnectWithSong(out string folder, string file, string title)
        {
            // The song is written into the music folder of the path that fill receives. The wait
            // ends once the stick's database lists it, and the database's entry is returned.
            Connect(out folder, staging => DesktopFixture.WriteMp3(Path.Combine(staging, "music"), file, title, "Stick Artist", "Stick Album"));
            Assert.True(DesktopFixture.WaitFor(() => stick.MediaRepository.Media.Any(media => media.Title == title)), "the stick's database does not list its song");
            return stick.MediaRepository.Media.First(media => media.Title == title);
        }

        [Fact]
        public void J18_SongDraggedFromTheStickOntoTheLibraryIsCopiedIntoIt()
        {
            string folder;
            IMedia song = ConnectWithSong(out folder, "fromstick.mp3", "From Stick");
            // The device view's drag puts the song on the program's clipboard with its device.
            string key = fixture.Kernel.Get<IDTClipboard>().CopyMediaItems(new[] { song }, stick);

            UltraTree tree = DeviceSteps.Tree(fixture);
            UltraTreeNode target = fixture.OnUi(() => tree.GetNodeByKey("librarymusicnodekey"));
            // The sidebar has scrolled to the stick; the user scrolls back to the library.
            fixture.OnUi(() => target.BringIntoView());
            DeviceSteps.Drop(fixture, target, key);

            Func<IMedia> copied = () => fixture.Model.MediaLibrary.GetFilteredMedia(new Predicate<IMedia>[] { media => media.Title == "From Stick" }, null, null).FirstOrDefault();
            Assert.True(DesktopFixture.WaitFor(() => copied() != null), "the library does not list the song");
            // The copy is found in the library by title. Its file must exist and lie outside the
            // stick's folder, which shows the library got a copy rather than a reference to the
            // file on the stick.
            Assert.True(File.Exists(copied().Location.LocalPath) && !copied().Location.LocalPath.StartsWith(folder), "the song's file was not copied: " + copied().Location);
        }

        [Fact]
        public void J19_TheSticksSongIsListedAndDeletedFromIt()
        {
            string folder;
            ConnectWithSong(out folder, "onstick.mp3", "On Stick");
            IDeviceLibraryController controller = fixture.Kernel.Get<IDeviceLibraryController>();

            UltraTreeNode deviceNode = DeviceSteps.DeviceNode(fixture, stick);
            // The first child of the device node is Music, as the J14 test checks.
            DeviceSteps.Select(fixture, fixture.OnUi(() => deviceNode.Nodes[0]));
            Assert.True(DesktopFixture.WaitFor(() => DeviceSteps.CurrentView(fixture) == controller.ViewControl), "the stick's music is not shown");
            Func<IEnumerable<IMedia>> listed = () => (IEnumerable<IMedia>)JobSteps.Field(controller, "libraryItemsCollection");
            // The controller's private item list is read on the UI thread until it holds the
            // stick's song.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => listed().Any(media => media.Title == "On Stick"))), "the stick's song is not listed");

            LibraryViewBase view = (LibraryViewBase)JobSteps.Field(controller, "deviceLibraryView");
            // Select all, the Del key in the list, and Delete in the light box that asks.
            fixture.OnUi(() => view.SelectAllMedia());
            // The Del key handler is private. It is posted with BeginInvoke instead of being run
            // through OnUi, so the test thread does not wait for it and can go on to confirm the
            // light box.
            MethodInfo keyDown = typeof(LibraryViewBase).GetMethod("thumbnailViewer_KeyDownMedia", BindingFlags.Instance | BindingFlags.NonPublic);
            fixture.Host.BeginInvoke((MethodInvoker)(() => keyDown.Invoke(view, new object[] { view, new KeyEventArgs(Keys.Delete) })));
            DeviceSteps.ConfirmLightBox(fixture);

            // Both the file and its database entry must go.
            Assert.True(DesktopFixture.WaitFor(() => SongsOn(folder).Length == 0), "the song is still on the stick");
            Assert.True(DesktopFixture.WaitFor(() => !stick.MediaRepository.Media.Any()), "the stick's database still lists it");
        }

        [Fact]
        public void J23_ResultsLinkListsTheSongThatCouldNotBeSynced()
        {
            string songs = fixture.NewFolder("j23");
            // The song is added to the library and to the playlist, then its file is deleted. The
            // sync then cannot copy it and should end with the errors text.
            string gone = DesktopFixture.WriteMp3(songs, "gone.mp3", "Gone Song", "Gone Artist", "Gone Album");
            IPlaylist playlist = DeviceSteps.NewPlaylist(fixture, "J23 list", DeviceSteps.AddToLibrary(fixture, gone));
            File.Delete(gone);
            string folder;
            Connect(out folder);
            SyncDeviceView page = ShowSyncPageWithPlaylists(playlist);
            Assert.Equal(Resources.SyncErrors, PressSync());

            DTDialogBase shown = null;
            EventHandler onShown = (sender, e) => shown = (DTDialogBase)sender;
            ContentContainer main = DeviceSteps.Main(fixture);
            // ShowModeless is watched only around the click, to catch the results dialog the link
            // opens. The link's handler is called directly with a null sender and null arguments.
            main.ShowModeless += onShown;
            fixture.OnUi(() => JobSteps.Call(page, "showSyncResultsLink_LinkClicked", null, null));
            main.ShowModeless -= onShown;

            // The dialog must be a SyncResultsView whose list names the failed song by its title.
            ListView results = (ListView)JobSteps.Field(Assert.IsType<SyncResultsView>(shown), "resultsList");
            Assert.Equal(new[] { "Gone Song" }, fixture.OnUi(() => results.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray()));
        }
    }
}
