using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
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
            queue.Player.CreatePlayerDelegate = media => (IDTMediaPlayer)new MonoPlayer(
                PlayerUtil.CreateMediaPlayer(media.Impl, MediaUtil.GetDuration(media.Impl).TotalSeconds, main)).GetTransparentProxy();
            return queue;
        }

        /// <summary>
        /// Passes every call on to the player. Mono's Marshal.ReleaseComObject refuses the managed
        /// DirectShow stand-in, so the player's Dispose fails there once the graph is stopped; that
        /// failure is let go, as Windows releases the graph.
        /// </summary>
        private sealed class MonoPlayer : RealProxy
        {
            private readonly IDTMediaPlayer player;

            public MonoPlayer(IDTMediaPlayer player)
                : base(typeof(IDTMediaPlayer))
            {
                this.player = player;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                try
                {
                    return new ReturnMessage(call.MethodBase.Invoke(player, call.InArgs), null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    if (call.MethodName == "Dispose" && e.InnerException is ArgumentException)
                        return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }

        public static UltraTree Tree(SidebarLibraryController controller)
        {
            return (UltraTree)JobSteps.Field(JobSteps.Field(controller, "sideBarLibraryView"), "sideBarTree");
        }
    }
}
