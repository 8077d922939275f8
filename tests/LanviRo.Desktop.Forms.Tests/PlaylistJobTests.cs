/*
 * Drives playlist jobs through the menu, the sidebar controller and the library controller's
 * private handler, then checks the results against the model's media library. A new playlist is
 * found by diffing playlist ids before and after the action, so playlists left by other tests do
 * not matter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;
using Ninject.Core;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Playlist jobs (J10, J11) through the menu bar, the sidebar and its SidebarLibraryController,
    /// and the library view's context menu handler.
    /// </summary>
    [Collection("Desktop")]
    public class PlaylistJobTests
    {
        private readonly DesktopFixture fixture;

        public PlaylistJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        private IPersistentMediaLibraryModel Library
        {
            get { return fixture.Model.MediaLibrary; }
        }

        /// <summary>
        /// Waits for the library, then starts the controller on the UI thread and returns it so
        /// tests can reach its sidebar fields.
        /// </summary>
        private SidebarLibraryController StartSidebar()
        {
            JobSteps.WaitForLibrary(fixture);
            return fixture.OnUi(() =>
            {
                SidebarLibraryController controller = fixture.Kernel.Get<SidebarLibraryController>();
                controller.Start();
                return controller;
            });
        }

        private string[] PlaylistIds()
        {
            // Called with no filters; the tests treat the result as every playlist's id.
            return Library.GetFilteredPlaylists(new List<System.Predicate<IPlaylist>>(), null).Select(p => p.Id).ToArray();
        }

        [Fact]
        public void J10_NewPlaylistFromTheLibraryMenu_IsNamedInTheSidebarRenamedInPlaceAndDeleted()
        {
            SidebarLibraryController controller = StartSidebar();
            TopMenuView menu = JobSteps.Menu(fixture);
            string[] before = PlaylistIds();

            fixture.OnUi(() => JobSteps.Click(menu, "newPlaylistMenuItem"));

            // Single fails unless the action created exactly one playlist.
            IPlaylist playlist = Library.GetPlaylist(PlaylistIds().Except(before).Single());
            // Only the prefix is checked, so any suffix added to the default name still passes.
            Assert.StartsWith("untitled playlist", playlist.Name);
            Sidebar sidebar = (Sidebar)JobSteps.Field(controller, "sideBarLibraryView");
            UltraTree tree = (UltraTree)JobSteps.Field(sidebar, "sideBarTree");
            UltraTreeNode node = fixture.OnUi(() => tree.GetNodeByKey(playlist.Id));
            Assert.Equal(playlist.Name, fixture.OnUi(() => node.Text));

            // The in-place edit the tree validates.
            fixture.OnUi(() => JobSteps.Call(sidebar, "sideBarTree_ValidateLabelEdit", tree, new ValidateLabelEditEventArgs(node, "Road trip")));
            Assert.Equal("Road trip", Library.GetPlaylist(playlist.Id).Name);
            Assert.Equal("Road trip", fixture.OnUi(() => node.Text));

            // An empty playlist goes without asking.
            fixture.OnUi(() => controller.DeletePlaylist(Library.GetPlaylist(playlist.Id)));
            Assert.DoesNotContain(playlist.Id, PlaylistIds());
            // The node's removal is polled, since the tree may update after the call returns.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => tree.GetNodeByKey(playlist.Id)) == null), "the node stays");
        }

        [Fact]
        public void J11_AddToNewPlaylist_KeepsTheOrderOfTheChosenItems()
        {
            SidebarLibraryController controller = StartSidebar();
            string folder = fixture.NewFolder("mix");
            List<string> files = new List<string>
            {
                DesktopFixture.WriteMp3(folder, "b.mp3", "Second song", "Band", "Mix"),
                DesktopFixture.WriteMp3(folder, "a.mp3", "First song", "Band", "Mix"),
            };
            // Sorted by title, so First song comes first even though b.mp3 was written first.
            List<IMedia> media = Library.AddFiles(files, null).OrderBy(m => m.Title).ToList();
            string[] before = PlaylistIds();

            // The library view's context menu "Add to playlist > Add to new playlist".
            object library = fixture.Kernel.Get<IPersistentLibraryController>();
            // The menu item's Tag carries the chosen items, in the order the new playlist must
            // keep.
            fixture.OnUi(() => JobSteps.Call(library, "OnAddToNewPlaylist", new ToolStripMenuItem { Tag = media }, EventArgs.Empty));

            IPlaylist playlist = Library.GetPlaylist(PlaylistIds().Except(before).Single());
            // The playlist is found right away but is polled until it holds both items.
            Assert.True(DesktopFixture.WaitFor(() => Library.GetPlaylist(playlist.Id).Media.Count == 2), "the playlist was not filled");
            // The playlist's media must match the chosen items' order, First song then Second
            // song.
            Assert.Equal(new[] { "First song", "Second song" }, Library.GetPlaylist(playlist.Id).Media.Select(m => m.Title));
        }
    }
}
