using System;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Repository;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Steps the playback, picture and preference job tests share: the main view in the main
    /// window's place, a sidebar node selected as a click does, the play queue's player, and user
    /// interface work whose commands post their events back to it.
    /// </summary>
    internal static class ViewSteps
    {
        /// <summary>
        /// Selects the sidebar node of that key, as a click on it does, with the main view shown
        /// in the host window as MainWindow hosts it, the menu bar and the sidebar started as
        /// ContentContainer starts them. Returns the sidebar's controller.
        /// </summary>
        public static SidebarLibraryController SelectNode(DesktopFixture fixture, string key)
        {
            JobSteps.WaitForLibrary(fixture);
            JobSteps.Menu(fixture);
            return fixture.OnUi(() =>
            {
                Control main = (Control)fixture.Kernel.Get<IMainFormView>();
                if (main.Parent == null)
                {
                    main.Dock = DockStyle.Fill;
                    fixture.Host.Controls.Add(main);
                }
                SidebarLibraryController controller = fixture.Kernel.Get<SidebarLibraryController>();
                controller.Start();
                UltraTree tree = Tree(controller);
                tree.ActiveNode = null;
                tree.ActiveNode = tree.GetNodeByKey(key);
                return controller;
            });
        }

        /// <summary>
        /// The model's play queue, its player making players as MediaPlayerController.CreatePlayer
        /// (005) makes them for audio: PlayerUtil's player, rendering into the main view. That
        /// controller is built from the WPF main window, which does not run under Mono.
        /// </summary>
        public static PlayQueue Queue(DesktopFixture fixture)
        {
            IWndProcMessageRelay main = (IWndProcMessageRelay)fixture.Kernel.Get<IMainFormView>();
            PlayQueue queue = fixture.Model.PlayQueue;
            queue.Player.CreatePlayerDelegate = media =>
                PlayerUtil.CreateMediaPlayer(media.Impl, MediaUtil.GetDuration(media.Impl).TotalSeconds, main);
            return queue;
        }

        public static UltraTree Tree(SidebarLibraryController controller)
        {
            return (UltraTree)JobSteps.Field(JobSteps.Field(controller, "sideBarLibraryView"), "sideBarTree");
        }
    }
}
