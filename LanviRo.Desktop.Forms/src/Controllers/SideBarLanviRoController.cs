/*
 * Connects the sidebar's search, store and apps selections to the matching IViewManager calls,
 * resolving the view manager from DTInject on each selection. The registered flag makes repeated
 * Start or Stop calls harmless: handlers are never attached twice or removed when absent.
 */
using System;
using System.Windows.Forms;
using LanviRo.Desktop.Views;
using LanviRo.Desktop.Interfaces;
using System.Windows;
using LanviRo.Desktop.Classes;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controllers
{
    internal class SidebarLanviRoController : IController
    {
        private bool registered;
        private readonly Sidebar sidebar;

        public SidebarLanviRoController(Sidebar sidebar)
        {
            this.sidebar = sidebar;
        }

        public void Start()
        {
            if (!registered)
            {
                sidebar.SearchSelected += sidebar_SearchSelected;
                sidebar.StoreSelected += sidebar_StoreSelected;
                sidebar.AppsSelected += sidebar_AppsSelected;
                registered = true;
            }
        }

        public void Stop()
        {
            if (registered)
            {
                sidebar.SearchSelected -= sidebar_SearchSelected;
                sidebar.StoreSelected -= sidebar_StoreSelected;
                sidebar.AppsSelected -= sidebar_AppsSelected;
                registered = false;
            }
        }

        /// <summary>
        /// The handlers read no controller state; they ignore sender and arguments and only switch
        /// the view.
        /// </summary>
        private static void sidebar_SearchSelected(object sender, EventArgs ea)
        {
            DTInject.Kernel.Get<IViewManager>().ShowSearch();
        }

        private static void sidebar_StoreSelected(object sender, EventArgs ea)
        {
            DTInject.Kernel.Get<IViewManager>().ShowStore();
        }

        private static void sidebar_AppsSelected(object sender, EventArgs e)
        {
            DTInject.Kernel.Get<IViewManager>().ShowApps();
        }
    }
}
