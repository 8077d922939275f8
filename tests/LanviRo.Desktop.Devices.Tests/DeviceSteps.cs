using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms;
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
    /// Steps the device job tests share: the main view with its sidebar, library sidebar and
    /// device sidebar loaded as ContentContainer's staged start loads them (once), a folder that
    /// appears as a USB stick (LANVIRO_MSC_FOLDER) that the shipped generic profile takes, songs in the library,
    /// and a drop on a sidebar node.
    /// </summary>
    internal static class DeviceSteps
    {
        private static bool started;

        /// <summary>
        /// Whether the stick that is in when the desktop starts was listed, with its sync page
        /// shown, within 30 s of the start.
        /// </summary>
        public static bool StartStickShown { get; private set; }

        public static ContentContainer Main(DesktopFixture fixture)
        {
            return fixture.OnUi(() => (ContentContainer)fixture.Kernel.Get<IMainFormView>());
        }

        public static Sidebar Sidebar(DesktopFixture fixture)
        {
            return fixture.OnUi(() => fixture.Kernel.Get<Sidebar>());
        }

        public static UltraTree Tree(DesktopFixture fixture)
        {
            return (UltraTree)JobSteps.Field(Sidebar(fixture), "sideBarTree");
        }

        public static object CurrentView(DesktopFixture fixture)
        {
            return fixture.OnUi(() => ((ViewManager)fixture.Kernel.Get<IViewManager>()).CurrentView);
        }

        /// <summary>
        /// The library loaded, then ContentContainer's LoadMenu, LoadSideBar, LoadSidebarLibraryItems and
        /// LoadDeviceSideBar on the main view placed in the window (once), with a stick in that is
        /// pulled out once the start has shown it. Sync on connect is turned off in the user's
        /// preferences, so each test syncs when it asks to.
        /// </summary>
        public static void Start(DesktopFixture fixture)
        {
            lock (typeof(DeviceSteps))
            {
                if (started)
                    return;
                JobSteps.WaitForLibrary(fixture);
                fixture.Model.UserPreferences.DontSyncOnAppStart = true;
                fixture.Model.UserPreferences.SaveAndNotifyIfDirty();
                ContentContainer main = Main(fixture);
                JobSteps.Menu(fixture);
                // The Wi-Fi scan that starts when Bonjour can't (GettingStartedController) holds 32
                // pool threads at a time; Mono adds pool threads slowly.
                ThreadPool.SetMinThreads(64, 64);
                Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", fixture.NewFolder("start-stick"));
                fixture.OnUi(() =>
                {
                    main.Dock = DockStyle.Fill;
                    fixture.Host.Controls.Add(main);
                    // MainWindow_Loaded: LoadContent(container) keeps the container for the steps.
                    typeof(ContentContainer).GetField("container", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(main, fixture.Kernel.Get<LanviRo.Model.Interfaces.IContainer>());
                    JobSteps.Call(main, "LoadSideBar");
                    JobSteps.Call(main, "LoadSidebarLibraryItems");
                    JobSteps.Call(main, "LoadDeviceSideBar");
                });
                object libraryController = fixture.Kernel.Get<LanviRo.Desktop.Controllers.SidebarLibraryController>();
                Assert.True(DesktopFixture.WaitFor(() => (bool)JobSteps.Field(libraryController, "initilized")), "the library sidebar did not start");
                started = true;
                IDevice startStick = null;
                StartStickShown = DesktopFixture.WaitFor(() =>
                    (startStick = fixture.Kernel.Get<IDeviceModel>().ConnectedDevices.FirstOrDefault(d => d.Present)) != null
                    && DeviceNode(fixture, startStick) != null && CurrentView(fixture) is SyncDeviceView);
                if (startStick != null)
                    Unplug(fixture, startStick);
                // The device list is loaded (again: later loads only announce what is there) before
                // a stick is plugged in, so the stick arrives as a new device.
                fixture.Kernel.Get<IDeviceModel>().LoadConnectedDevices();
            }
        }

        /// <summary>
        /// Plugs in a new stick (the folder, filled by fill, appears at once) in place of the
        /// last one and waits until the sidebar lists it with its Music, Pictures and Videos nodes.
        /// </summary>
        public static IDevice ConnectStick(DesktopFixture fixture, out string folder, Action<string> fill = null)
        {
            Start(fixture);
            folder = Path.Combine(fixture.Root, "stick-" + Guid.NewGuid().ToString("N"));
            string staging = fixture.NewFolder("staging");
            Directory.CreateDirectory(Path.Combine(staging, "music"));
            if (fill != null)
                fill(staging);
            string target = folder;
            return Plug(fixture, folder, () => Directory.Move(staging, target));
        }

        /// <summary>
        /// Plugs in the stick of the folder (insert, when given, puts the folder in place) and
        /// waits until the sidebar lists it with its Music, Pictures and Videos nodes.
        /// </summary>
        public static IDevice Plug(DesktopFixture fixture, string folder, Action insert = null)
        {
            IDeviceModel devices = fixture.Kernel.Get<IDeviceModel>();
            List<IDevice> arrived = new List<IDevice>();
            EventHandler<DeviceEventArgs> onArrived = (sender, e) => { lock (arrived) arrived.Add(e.Device); };
            devices.DeviceArrived += onArrived;
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", folder);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
            Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "Acme Player");
            if (insert != null)
                insert();
            bool found = DesktopFixture.WaitFor(() => { lock (arrived) return arrived.Any(d => d.Present); });
            devices.DeviceArrived -= onArrived;
            Assert.True(found, "the stick did not arrive");
            IDevice stick = arrived.First(d => d.Present);
            Assert.True(DesktopFixture.WaitFor(() =>
            {
                UltraTreeNode node = DeviceNode(fixture, stick);
                return node != null && fixture.OnUi(() => node.Nodes.Count) == 3;
            }), "the sidebar does not list the stick");
            return stick;
        }

        /// <summary>
        /// Pulls the stick out and waits until the sidebar no longer lists it.
        /// </summary>
        public static void Unplug(DesktopFixture fixture, IDevice stick)
        {
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", null);
            Assert.True(DesktopFixture.WaitFor(() => DeviceNode(fixture, stick) == null), "the stick stays in the sidebar");
        }

        public static UltraTreeNode DeviceNode(DesktopFixture fixture, IDevice device)
        {
            UltraTree tree = Tree(fixture);
            return fixture.OnUi(() => tree.Nodes["devicesnodekey"].Nodes.Cast<UltraTreeNode>().FirstOrDefault(n => n.Key == device.Id));
        }

        /// <summary>
        /// A click on the node: the tree activates it and the sidebar raises its selection.
        /// </summary>
        public static void Select(DesktopFixture fixture, UltraTreeNode node)
        {
            Sidebar sidebar = Sidebar(fixture);
            fixture.OnUi(() => sidebar.SelectNode(node));
        }

        /// <summary>
        /// Adds songs to the library and waits until the library lists them.
        /// </summary>
        public static IList<IMedia> AddToLibrary(DesktopFixture fixture, params string[] files)
        {
            ICollection<IMedia> added = fixture.Model.MediaLibrary.AddFiles(files, new PLProgress((progress, message, index, total) => { }));
            Assert.True(DesktopFixture.WaitFor(() => added.All(media => fixture.Model.MediaLibrary.GetMediaById(media.Id) != null)), "the songs were not added");
            return added.Select(media => fixture.Model.MediaLibrary.GetMediaById(media.Id)).ToList();
        }

        /// <summary>
        /// A new playlist in the library holding the songs.
        /// </summary>
        public static IPlaylist NewPlaylist(DesktopFixture fixture, string name, IList<IMedia> songs)
        {
            IPlaylist playlist = fixture.Model.MediaLibrary.CreatePlaylist(name, MediaCollectionType.Playlist);
            Fill(fixture, playlist, songs);
            return playlist;
        }

        /// <summary>
        /// The playlist holds the songs in place of its own.
        /// </summary>
        public static void Fill(DesktopFixture fixture, IPlaylist playlist, IList<IMedia> songs)
        {
            playlist.Media = new List<IMedia>(songs);
            fixture.Model.MediaLibrary.UpdatePlaylist(playlist);
            Assert.True(DesktopFixture.WaitFor(() => fixture.Model.MediaLibrary.GetPlaylist(playlist.Id).Media.Select(media => media.Id).SequenceEqual(songs.Select(media => media.Id))), "the playlist was not filled");
        }

        /// <summary>
        /// Drops what the clipboard key names on the node, at the node's place on the screen, as
        /// the tree raises it at the end of a drag.
        /// </summary>
        public static void Drop(DesktopFixture fixture, UltraTreeNode node, string clipboardKey)
        {
            Sidebar sidebar = Sidebar(fixture);
            UltraTree tree = Tree(fixture);
            fixture.OnUi(() =>
            {
                TreeNode host = (TreeNode)typeof(UltraTreeNode).GetProperty("Host", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(node);
                Rectangle bounds = host.Bounds;
                Point point = tree.PointToScreen(new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
                DataObject data = new DataObject(DataFormats.UnicodeText, clipboardKey);
                DragEventArgs e = new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.Copy, DragDropEffects.Copy);
                JobSteps.Call(sidebar, "sideBarTree_DragDrop", tree, e);
            });
        }

        /// <summary>
        /// Answers the light box that is up with its left (action) button.
        /// </summary>
        public static void ConfirmLightBox(DesktopFixture fixture)
        {
            Func<TwoButtonDialog> open = () => fixture.OnUi(() => Application.OpenForms.Cast<Form>()
                .Select(form => Find<TwoButtonDialog>(form)).FirstOrDefault(dialog => dialog != null));
            Assert.True(DesktopFixture.WaitFor(() => open() != null), "no light box came up");
            TwoButtonDialog dialog = open();
            fixture.OnUi(() => dialog.btnLeft.PerformClick());
        }

        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
