/*
 * Drives the desktop program's library jobs through the entry points a user reaches (menu items,
 * sidebar nodes, the library view's handlers) and checks the outcome in the model library, the
 * library view's media list and the MP3 files on disk. Most tests begin with StartLibrary, which
 * waits for the library to load and starts the menu bar and sidebar, then add tagged songs with
 * AddSongs. Dialogs shown as windows are answered through OpenAndAnswer, while dialogs routed
 * through the main view's ShowModal event are answered by a handler that returns a DialogResult.
 * Library work runs on the AsyncExecutor after the click returns, so WaitForCommands or a polling
 * WaitFor comes before the assertions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ExpTreeLib;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Library jobs (J01-J06) from the menu bar, the sidebar and the library view down to the
    /// library, its views and the files, with the dialogs answered as the user answers them.
    /// </summary>
    [Collection("Desktop")]
    public class LibraryJobTests
    {
        /// <summary>
        /// The "Desktop" collection's fixture, shared with the other job test classes, so the
        /// library, kernel objects and main view carry state from test to test.
        /// </summary>
        private readonly DesktopFixture fixture;

        public LibraryJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        private IPersistentMediaLibraryModel Library
        {
            get { return fixture.Model.MediaLibrary; }
        }

        [Fact]
        public void J01_AddFolderFromTheLibraryMenu_PutsTheFolderAndSubfolderSongsInTheLibrary()
        {
            TopMenuView menu = StartLibrary();
            string folder = fixture.NewFolder("add");
            DesktopFixture.WriteMp3(folder, "a.mp3", "Added top", "Adder", "Added");
            // This song sits one folder down and is found only because the dialog's subfolder box
            // is checked.
            DesktopFixture.WriteMp3(Directory.CreateDirectory(Path.Combine(folder, "more")).FullName, "b.mp3", "Added below", "Adder", "Added");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not media");

            // The dialog is ready as soon as it is visible; the explorer tree is navigated to the
            // test folder, subfolders are included and Add is pressed.
            OpenAndAnswer<AddFolderDialog>(() => JobSteps.Click(menu, "addFolderToLibraryMenuItem"), dialog => true, dialog =>
            {
                ((ExpTree)JobSteps.Field(dialog, "explorerTree")).ExpandANode(new CShItem(folder));
                ((CheckBox)JobSteps.Field(dialog, "addSubfoldersChk")).Checked = true;
                ((Button)JobSteps.Field(dialog, "add")).PerformClick();
            });

            // Polled, because adding the folder's files runs as background library commands after
            // the dialog closes.
            Assert.True(DesktopFixture.WaitFor(() => Titles().Contains("Added top") && Titles().Contains("Added below")), "the songs are not in the library");
            // A file of no known media type stays out.
            Assert.DoesNotContain("notes", Titles());
        }

        [Fact]
        public void J02_RefreshITunesAndWmpPlaylists_ShowsProgressAndLeavesThePlaylists()
        {
            TopMenuView menu = StartLibrary();
            // The Guid suffix keeps this playlist's name apart from playlists that earlier tests
            // left in the shared library.
            IPlaylist own = Library.CreatePlaylist("Kept " + Guid.NewGuid().ToString("N"), MediaCollectionType.Playlist);
            int before = Playlists().Length;
            var shown = new List<object>();
            var closed = new List<object>();
            // Every sender the main view is asked to show modelessly or to close is recorded, in
            // order, so the two lists can be compared.
            EventHandler onShown = (sender, e) => shown.Add(sender);
            EventHandler onClosed = (sender, e) => closed.Add(sender);
            ContentContainer main = Main;
            main.ShowModeless += onShown;
            main.CloseDialog += onClosed;

            // Each click runs synchronously on the user interface thread and only queues its
            // refresh; WaitForCommands then waits for both refreshes to run.
            fixture.OnUi(() => JobSteps.Click(menu, "refreshITunesPlaylistsMenuItem"));
            fixture.OnUi(() => JobSteps.Click(menu, "refreshWMPPlaylistsMenuItem"));
            WaitForCommands();
            main.ShowModeless -= onShown;
            main.CloseDialog -= onClosed;

            // iTunes can't be had and the player's library is empty: each refresh shows its progress and ends.
            Assert.Equal(2, shown.OfType<AsyncExecutorProgressView>().Count());
            // Every view that was shown was also closed, and in the same order.
            Assert.Equal(shown, closed);
            Assert.Equal(before, Playlists().Length);
            Assert.Contains(own.Id, Playlists());
        }

        [Fact]
        public void J03_ScanForMissingMedia_RemovesTheSongsWhoseFilesAreGone()
        {
            TopMenuView menu = StartLibrary();
            string folder = fixture.NewFolder("scan");
            AddSongs(folder, "Still here", "Gone away");
            // The library still lists the song after its file is deleted, as the next line checks.
            File.Delete(Path.Combine(folder, "Gone away.mp3"));
            Assert.Contains("Gone away", Titles());

            // The cleanup dialog counts as ready only once its btnLeft is visible, and that button
            // is the answer.
            OpenAndAnswer<CleanupLibraryDialog>(() => JobSteps.Click(menu, "scanForMissingMediaMenuItem"), ButtonShown("btnLeft"),
                dialog => ((Button)JobSteps.Field(dialog, "btnLeft")).PerformClick());

            Assert.True(DesktopFixture.WaitFor(() => !Titles().Contains("Gone away")), "the missing song stays");
            Assert.Contains("Still here", Titles());
        }

        [Fact]
        public void J03_RestoreDeletedMedia_BringsRemovedSongsBack()
        {
            TopMenuView menu = StartLibrary();
            List<IMedia> media = AddSongs(fixture.NewFolder("restore"), "Brought back");
            // The song is only marked as deleted, so it drops out of Titles but can still be
            // restored.
            Library.Delete(media, DeleteOption.MarkAsDeletedOnly, null);
            Assert.DoesNotContain("Brought back", Titles());

            OpenAndAnswer<RestoreDeletedMediaDialog>(() => JobSteps.Click(menu, "restoreDeletedMediaMenuItem"), ButtonShown("btnLeft"),
                dialog => ((Button)JobSteps.Field(dialog, "btnLeft")).PerformClick());

            Assert.True(DesktopFixture.WaitFor(() => Titles().Contains("Brought back")), "the song is not back");
        }

        [Fact]
        public void J04_MusicNodeAndSearch_ShowTheLibrarySongsThenTheMatches()
        {
            AddSongs(fixture.NewFolder("browse"), "Blue river", "Red desert");
            PersistentLibraryController library = ShowMusic();

            Assert.True(DesktopFixture.WaitFor(() => Shown(library).Contains("Blue river") && Shown(library).Contains("Red desert")), "the songs are not shown");
            // The thumbnail view draws each tile with its media's picture.
            var rows = (ListView)JobSteps.Field(JobSteps.Field(JobSteps.Field(library, "persistentLibraryView"), "thumbnailViewer"), "mediaListView");
            // Polled on the user interface thread until the first tile's Thumbnail is set, which
            // AddSongs' covers make possible.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => ((MediaListViewItem)rows.Items[0]).Thumbnail != null)), "the tiles are not drawn");
            // Setting SearchText, as typing in the search box does, narrows the controller's
            // MediaList to the songs that match.
            fixture.OnUi(() => ((IPersistentLibraryView)JobSteps.Field(library, "persistentLibraryView")).SearchText = "river");

            Assert.True(DesktopFixture.WaitFor(() => Shown(library).Contains("Blue river") && !Shown(library).Contains("Red desert")), "the search shows other songs");
        }

        [Fact]
        public void J05_RemoveFromLibrary_TakesTheSongOutOfTheLibraryAndTheView()
        {
            TopMenuView menu = StartLibrary();
            List<IMedia> media = AddSongs(fixture.NewFolder("remove"), "Short lived");
            PersistentLibraryController library = ShowMusic();
            Assert.True(DesktopFixture.WaitFor(() => Shown(library).Contains("Short lived")), "the song is not shown");

            // A click on its row enables Edit > Remove.
            fixture.OnUi(() =>
            {
                var rows = (ListView)JobSteps.Field(JobSteps.Field(JobSteps.Field(library, "persistentLibraryView"), "thumbnailViewer"), "mediaListView");
                // The row index is taken as the song's position in the controller's MediaList, so
                // the rows are expected in that list's order.
                rows.Items[library.MediaList.Select(m => m.Id).ToList().IndexOf(media[0].Id)].Selected = true;
            });
            var remove = (ToolStripItem)JobSteps.Field(menu, "deleteMenuItem");
            // The menu item's Enabled follows the selection, so it is polled for up to five
            // seconds.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => remove.Enabled), 5000), "Remove is not enabled");
            // The left button is pressed; the assertions below expect the song gone from the
            // library and the view but its file still on disk.
            OpenAndAnswer<ThreeButtonDialog>(() => JobSteps.Click(menu, "deleteMenuItem"), dialog => true,
                dialog => dialog.btnLeft.PerformClick());

            Assert.True(DesktopFixture.WaitFor(() => !Titles().Contains("Short lived") && !Shown(library).Contains("Short lived")), "the song stays");
            Assert.True(File.Exists(MediaUtil.GetFile(media[0])), "the file is gone");
        }

        [Fact]
        public void J05_MoveToTrashCanceledWhileTheLibraryDeletes_KeepsTheSongAndItsFile()
        {
            StartLibrary();
            List<IMedia> media = AddSongs(fixture.NewFolder("trash"), "Kept on cancel");
            // Move to Trash queues the command on the user interface thread.
            var command = fixture.OnUi(() => new DeletePLMediaCommand(media, DeleteOption.RemoveFromDiskAndLibrary));
            // The user presses the progress view's Cancel while the library deletes the song.
            command.AsyncProgress += (sender, e) =>
            {
                // The first progress report that carries an item index cancels the command; the
                // song and its file must both survive.
                if (e.ItemIndex >= 0)
                    command.Cancel();
            };

            // Queued as the program queues it, on the user interface thread.
            fixture.OnUi(() => fixture.Kernel.Get<AsyncExecutor>().AddCommand(command));
            WaitForCommands();

            Assert.Contains("Kept on cancel", Titles());
            Assert.True(File.Exists(MediaUtil.GetFile(media[0])), "the file is gone");
        }

        [Fact]
        public void J06_GetInfo_SavesTheEditedTagsInTheFileAndTheLibrary()
        {
            StartLibrary();
            List<IMedia> media = AddSongs(fixture.NewFolder("info"), "Old title");

            GetInfo(media, dialog =>
            {
                ((Control)JobSteps.Field(dialog, "title")).Text = "New title";
                ((Control)JobSteps.Field(dialog, "year")).Text = "1999";
            });

            // The tags are read back from the file itself with TagLib; the performer "Band" that
            // AddSongs wrote is expected unchanged.
            using (TagLib.File tags = TagLib.File.Create(MediaUtil.GetFile(media[0])))
            {
                Assert.Equal("New title", tags.Tag.Title);
                // TagLib reports the year as an unsigned integer, hence 1999u.
                Assert.Equal(1999u, tags.Tag.Year);
                Assert.Equal("Band", tags.Tag.FirstPerformer);
            }
            Assert.Contains("New title", Titles());
        }

        [Fact]
        public void GetInfoOnTwoTracks_WritesTheChangedAlbumToBothAndKeepsEachTitleShownAsVarious()
        {
            StartLibrary();
            List<IMedia> media = AddSongs(fixture.NewFolder("various"), "First of two", "Second of two");

            // Only the album field is edited while both tracks are in the dialog, so each file
            // should keep its own title.
            GetInfo(media, dialog => ((Control)JobSteps.Field(dialog, "album")).Text = "Both");

            string[][] tags = media.Select(m =>
            {
                using (TagLib.File file = TagLib.File.Create(MediaUtil.GetFile(m)))
                    return new[] { file.Tag.Title, file.Tag.Album };
            }).ToArray();
            Assert.Equal(new[] { "First of two", "Both" }, tags[0]);
            Assert.Equal(new[] { "Second of two", "Both" }, tags[1]);
        }

        /// <summary>
        /// The library view's Get Info on the tracks; the dialog, shown in the main window's place, is
        /// edited and closed with OK.
        /// </summary>
        private void GetInfo(List<IMedia> media, Action<object> edit)
        {
            // Answers whichever dialog the main view is asked to show modally: the dialog is
            // edited and OK is returned as if OK were pressed; the handler is removed after the
            // call so later modal dialogs are left alone.
            ShowDialogHandler answer = (sender, e) =>
            {
                edit(sender);
                return DialogResult.OK;
            };
            ContentContainer main = Main;
            main.ShowModal += answer;
            object library = fixture.Kernel.Get<IPersistentLibraryController>();
            // OnTrackProperties is invoked by reflection with a ToolStripMenuItem whose Tag
            // carries the tracks, the form in which the handler receives them.
            fixture.OnUi(() => JobSteps.Call(library, "OnTrackProperties", new ToolStripMenuItem { Tag = media }, EventArgs.Empty));
            main.ShowModal -= answer;
        }

        private ContentContainer Main
        {
            // Read on the user interface thread, since the kernel's main view is a control.
            get { return fixture.OnUi(() => (ContentContainer)fixture.Kernel.Get<IMainFormView>()); }
        }

        /// <summary>
        /// The loaded library, the sidebar's library nodes and the menu bar, as the staged start
        /// leaves them.
        /// </summary>
        private TopMenuView StartLibrary()
        {
            JobSteps.WaitForLibrary(fixture);
            TopMenuView menu = JobSteps.Menu(fixture);
            // The sidebar's library nodes are started after the menu bar, once the library has
            // loaded.
            fixture.OnUi(() => fixture.Kernel.Get<SidebarLibraryController>().Start());
            return menu;
        }

        /// <summary>
        /// A click on the sidebar's Music node; the library view it shows.
        /// </summary>
        private PersistentLibraryController ShowMusic()
        {
            StartLibrary();
            fixture.OnUi(() =>
            {
                // The main view in the main window's place, where its views are laid out.
                var main = (Control)fixture.Kernel.Get<IMainFormView>();
                // The main view is put into the host window only on the first call; later calls
                // find its Parent already set.
                if (main.Parent == null)
                {
                    main.Dock = DockStyle.Fill;
                    fixture.Host.Controls.Add(main);
                }
                var sidebar = (Sidebar)JobSteps.Field(fixture.Kernel.Get<SidebarLibraryController>(), "sideBarLibraryView");
                // Video is selected first, so selecting Music is a change of node even when Music
                // was already selected.
                sidebar.SelectNode("libraryvideonodekey");
                sidebar.SelectNode("librarymusicnodekey");
            });
            return (PersistentLibraryController)fixture.Kernel.Get<IPersistentLibraryController>();
        }

        private List<IMedia> AddSongs(string folder, params string[] titles)
        {
            // Each song gets a cover through WithCover before it is added.
            var files = titles.Select(title => WithCover(DesktopFixture.WriteMp3(folder, title + ".mp3", title, "Band", "Album"))).ToList();
            List<IMedia> added = Library.AddFiles(files, null).ToList();
            // Their tags are read in the background; Get Info leaves out songs not read yet.
            Assert.True(DesktopFixture.WaitFor(() => added.All(media => media.Metadata != null)), "the songs' tags were not read");
            // The library view and Get Info show a song's cover, read from its file in the background
            // (the file is open meanwhile); once read it is kept, and the file is not opened for it again.
            foreach (IMedia media in added)
            {
                var read = new ManualResetEventSlim();
                // GetThumbnail returns at once; a default thumbnail means the cover is still being
                // read, and the callback then signals the event, waited on for up to thirty
                // seconds.
                Thumbnail shown = media.GetThumbnail((thumbnail, song) => read.Set());
                Assert.True(!shown.IsDefault || read.Wait(30000), "the song's cover was not read");
            }
            return added;
        }

        private static string WithCover(string path)
        {
            // An 8 by 8 bitmap encoded as PNG becomes the file's only picture.
            using (var cover = new Bitmap(8, 8))
            using (var png = new MemoryStream())
            using (TagLib.File file = TagLib.File.Create(path))
            {
                cover.Save(png, ImageFormat.Png);
                file.Tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(new TagLib.ByteVector(png.ToArray())) };
                file.Save();
            }
            return path;
        }

        private string[] Titles()
        {
            // No predicates are passed, so the titles come from the library's media unfiltered.
            return Library.GetFilteredMedia(new List<Predicate<IMedia>>(), null, null).Select(m => m.Title).ToArray();
        }

        private string[] Playlists()
        {
            return Library.GetFilteredPlaylists(new List<Predicate<IPlaylist>>(), null).Select(p => p.Id).ToArray();
        }

        private string[] Shown(PersistentLibraryController library)
        {
            return fixture.OnUi(() => library.MediaList.Select(m => m.Title).ToArray());
        }

        private static Func<Control, bool> ButtonShown(string name)
        {
            // A dialog counts as ready when the named child control is visible.
            return dialog => ((Control)JobSteps.Field(dialog, name)).Visible;
        }

        /// <summary>
        /// Starts the click that opens a modal window, waits until the dialog of that type is up and
        /// ready, answers it as the user does and waits for the click to end.
        /// </summary>
        private void OpenAndAnswer<T>(Action open, Func<T, bool> ready, Action<T> answer) where T : Control
        {
            // BeginInvoke queues the click on the host's user interface thread without waiting for
            // it, since a modal dialog keeps the click from returning until it is answered.
            IAsyncResult click = fixture.Host.BeginInvoke(open);
            T dialog = null;
            // Every open form's whole control tree is searched, because T only needs to be a
            // Control; the assignment inside the lambda keeps the dialog found.
            Assert.True(DesktopFixture.WaitFor(() => (dialog = fixture.OnUi(() => Application.OpenForms.Cast<Form>()
                .SelectMany(Controls).OfType<T>().FirstOrDefault(d => d.Visible && ready(d)))) != null), typeof(T).Name + " did not open");
            fixture.OnUi(() => answer(dialog));
            // The click gets sixty seconds to return after the answer; EndInvoke then rethrows any
            // exception the click raised.
            Assert.True(click.AsyncWaitHandle.WaitOne(60000), "the click did not end");
            fixture.Host.EndInvoke(click);
            // The answer may have queued library commands, and the caller's assertions need them
            // finished.
            WaitForCommands();
        }

        private static IEnumerable<Control> Controls(Control control)
        {
            // Yields the control itself, then all its descendants depth first.
            return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(Controls));
        }

        /// <summary>
        /// Waits until the library commands queued on the AsyncExecutor have run.
        /// </summary>
        private void WaitForCommands()
        {
            AsyncExecutor executor = fixture.Kernel.Get<AsyncExecutor>();
            // The executor's worker field is read by reflection, and null is taken to mean no
            // command is left running; the wait lasts up to sixty seconds.
            Assert.True(DesktopFixture.WaitFor(() => JobSteps.Field(executor, "worker") == null, 60000), "the library commands did not end");
        }
    }
}
