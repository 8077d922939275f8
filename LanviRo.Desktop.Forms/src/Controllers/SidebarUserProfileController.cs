/*
 * Relays the sidebar profile view's deselecting event to its own subscribers and opens the user
 * profile through an IViewManager when a profile is selected. Start attaches both handlers. Stop
 * does nothing, so the handlers are removed only when the controller is disposed.
 */
using System;
using System.ComponentModel;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;
using Ninject.Core;

namespace LanviRo.Desktop.Controllers
{
    internal class SidebarUserProfileController : DisposableBase, IController
    {
        /// <summary>
        /// Starts with an empty handler so raising it needs no null check.
        /// </summary>
        private EventHandler <CancelEventArgs> userProfileDeselecting = delegate { };
        private bool eventsRegistered;
        private readonly ISidebarUserProfileView sideBarUserProfileView;

        public event EventHandler<CancelEventArgs> UserProfileDeselecting
        {
            add { userProfileDeselecting += value; }
            remove { userProfileDeselecting -= value; }
        }

        [Inject]
        public SidebarUserProfileController(ISidebarUserProfileView sideBarUserProfileView)
        {
            this.sideBarUserProfileView = sideBarUserProfileView;
        }

        public void Start()
        {
            RegisterEvents();
        }

        public void Stop()
        {
        }

        private void RegisterEvents()
        {
            // The flag keeps repeated Start calls from attaching the handlers twice.
            if (!eventsRegistered)
            {
                sideBarUserProfileView.UserProfileDeselecting += sideBarUserProfileView_UserProfileDeSelecting;
                sideBarUserProfileView.UserProfileSelected += sideBarUserProfileView_UserProfileSelected;

                eventsRegistered = true;
            }
        }

        /// <summary>
        /// Called only from Dispose, and unlike RegisterEvents it does not check the flag first.
        /// </summary>
        private void UnRegisterEvents()
        {
            sideBarUserProfileView.UserProfileDeselecting -= sideBarUserProfileView_UserProfileDeSelecting;
            sideBarUserProfileView.UserProfileSelected -= sideBarUserProfileView_UserProfileSelected;

            eventsRegistered = false;
        }

        private void sideBarUserProfileView_UserProfileDeSelecting(object sender, CancelEventArgs e)
        {
            // The view's sender and the same CancelEventArgs object are passed on, so a Cancel set
            // by a subscriber can be read by the view after this returns.
            userProfileDeselecting(sender, e);
        }

        private static void sideBarUserProfileView_UserProfileSelected(object sender, EventArgs e)
        {
            // The view manager is resolved from the kernel on each selection instead of being
            // injected.
            DTInject.Kernel.Get<IViewManager>().ShowUserProfile();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnRegisterEvents();
            }
        }
    }
}
