/*
 * Shows one content view at a time in the main form's right pane. Each view and its controller are
 * built on first request, added to the pane and, for most of them, registered with the
 * ControllerManager. Later calls reuse the cached instance. Switching goes through DisplayView,
 * which shows the requested view, hides the one recorded in lastVisibleView and then records the
 * new one. The video view is the exception: it sits in the full pane and is shown and hidden
 * directly. Dispose releases the store controller and the two setup views.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms.Views;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Views;
using LanviRo.GettingStarted;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Ninject.Core;

namespace LanviRo.Desktop.Classes
{
    internal class ViewManager : DisposableBase, IViewManager
    {
        /// <summary>
        /// Dependency container from which the main form, controllers, views and the
        /// ControllerManager are pulled on demand.
        /// </summary>
        private readonly IContainer container;
        private readonly IPersistentLibraryController persistentLibraryController;

        /// <summary>
        /// The view most recently passed to DisplayView, or null before the first switch.
        /// DisplayView hides it on the next switch, and CurrentView and the authentication checks
        /// compare against it.
        /// </summary>
        private UserControl lastVisibleView;
        private PlaylistSetupView playlistSetupView;
        private SubscriptionSetupView subscriptionSetupView;
        private IPictureView pictureView;
        private IVideoView videoView;
        private UserControl podcastView;
        private ISyncDeviceView syncDeviceView;
        /// <summary>
        /// Device getting-started views cached by adapter Guid, so each plugin view is loaded and
        /// added to the pane once per adapter.
        /// </summary>
        private readonly IDictionary<string, UserControl> gettingStartedDeviceViews = new Dictionary<string, UserControl>();
        private DeviceAuthenticationView deviceAuthenticationView;
        private PodcastController podcastController;
        private StoreController storeController;
        private PlaylistSetupController playlistSetupController;
        private SubscriptionSetupController subscriptionSetupController;
        private IDeviceLibraryController deviceLibraryController;
        private PodcastSearchController podcastSearchController;
        private BrowserController appsController;
        private BrowserController userProfileController;
        private GettingStartedController gettingStartedController;
        /// <summary>
        /// The persistent library controller arrives through the constructor and is never null, so
        /// this flag is what marks its one-time pane and ControllerManager setup as done.
        /// </summary>
        private bool persistentLibraryControllerInit;

        [Inject]
        public ViewManager(IContainer container, IPersistentLibraryController persistentLibraryController)
        {
            this.container = container;
            this.persistentLibraryController = persistentLibraryController;
        }

        #region IViewManager Members

        /// <summary>
        /// The theme setting is a nullable boolean. A missing value counts as true, so getting
        /// started is shown unless the theme sets it to false.
        /// </summary>
        public void ShowInitialView()
        {
            if (ThemeManager.Instance.GetBoolean("ShowGettingStartedAtAppLaunch") ?? true)
            {
                ShowGettingStarted();
            }
            else
            {
                ShowApps();
            }
        }

        /// <summary>
        /// The controller is started and its view added to the pane only on the first call. Later
        /// calls just switch back to the existing view.
        /// </summary>
        public void ShowGettingStarted()
        {
            if (gettingStartedController == null)
            {
                gettingStartedController = new GettingStartedController();
                gettingStartedController.Start();
                container.Get<IMainFormView>().AddRightPaneView(gettingStartedController.View);
            }
            DisplayView(gettingStartedController.View);
        }

        /// <summary>
        /// The lookup is keyed by the device adapter's Guid. When no plugin view exists for that
        /// adapter, the generic getting-started view is shown instead.
        /// </summary>
        public void ShowDeviceGettingStarted(DeviceEventArgs deviceEventArgs)
        {
            string adapterGuid = deviceEventArgs.Device.Adapter.Guid;
            UserControl gettingStartedDeviceView;
            if (!gettingStartedDeviceViews.TryGetValue(adapterGuid, out gettingStartedDeviceView))
            {
                // The plugin loader can return null. A null result is not cached, so the next call
                // for the same adapter tries loading again.
                gettingStartedDeviceView = GettingStartedPluginManager.LoadGettingStartedPlugin(adapterGuid);
                if (gettingStartedDeviceView != null)
                {
                    container.Get<IMainFormView>().AddRightPaneView(gettingStartedDeviceView);
                }
            }
            if (gettingStartedDeviceView != null)
            {
                gettingStartedDeviceViews[adapterGuid] = gettingStartedDeviceView;
                DisplayView(gettingStartedDeviceView);
            }
            else
            {
                ShowGettingStarted();
            }
        }

        /// <summary>
        /// The podcast view is built once. Every call then tells the controller which library item
        /// was clicked before switching to the view.
        /// </summary>
        public void ShowPodcast(LibraryItemEventArgs e)
        {
            if (podcastView == null)
            {
                InitPodcastView();
            }
            podcastController.ShowPodcast(e.ClickedItem);
            DisplayView(podcastView);
        }

        /// <summary>
        /// The view control comes from the controller, so the controller must exist before the view
        /// can be docked and added to the pane.
        /// </summary>
        private void InitPodcastView()
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();
            podcastController = container.Get<PodcastController>();
            podcastController.Start();
            podcastView = podcastController.ViewControl;
            podcastView.Dock = DockStyle.Fill;
            mainFormView.AddRightPaneView(podcastView);
            ControllerManager controllerManager = container.Get<ControllerManager>();
            controllerManager.Add(podcastController);
            podcastController.Start();
        }

        /// <summary>
        /// On the first call the controller is registered and started before its control goes into
        /// the pane. Every later call restarts the existing controller before the switch.
        /// </summary>
        public void ShowUserProfile()
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();
            if (userProfileController == null)
            {
                userProfileController = new PodcastSearchController(@"http://www.mediahub.example/", @"Webpages\userprofile-offline.html", @"Webpages\userprofile-IE6Warning.html");
                container.Get<ControllerManager>().Add(userProfileController);
                userProfileController.Start();
                mainFormView.AddRightPaneView(userProfileController.ViewControl);
            }
            else
            {
                userProfileController.Start();
            }
            DisplayView(userProfileController.ViewControl);
        }

        /// <summary>
        /// Start runs on every visit, and the controller joins the ControllerManager only the first
        /// time. The sidebar selection is passed on after DisplayView, so the controller sees it
        /// once its view is showing.
        /// </summary>
        public void ShowDeviceLibrary(LibraryItemEventArgs libraryItemEventArgs)
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();
            if (deviceLibraryController == null)
            {
                deviceLibraryController = container.Get<IDeviceLibraryController>();
                deviceLibraryController.Start();

                mainFormView.AddRightPaneView(deviceLibraryController.ViewControl);

                container.Get<ControllerManager>().Add(deviceLibraryController);
            }
            else
            {
                deviceLibraryController.Start();
            }
            DisplayView(deviceLibraryController.ViewControl);

            deviceLibraryController.SidebarItemSelected(libraryItemEventArgs);
        }

        /// <summary>
        /// Same pattern as the device library, except that first-time setup is tracked by
        /// persistentLibraryControllerInit rather than a null check.
        /// </summary>
        public void ShowPersistentLibrary(LibraryItemEventArgs libraryItemEventArgs)
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();

            if (!persistentLibraryControllerInit)
            {
                persistentLibraryControllerInit = true;

                // The flag is set before Start, so a reentrant call during startup takes the else
                // branch instead of adding the view to the pane twice.
                persistentLibraryController.Start();

                mainFormView.AddRightPaneView(persistentLibraryController.ViewControl);

                container.Get<ControllerManager>().Add(persistentLibraryController);
            }
            else
            {
                persistentLibraryController.Start();
            }
            DisplayView(persistentLibraryController.ViewControl);

            persistentLibraryController.SidebarItemSelected(libraryItemEventArgs);
        }

        /// <summary>
        /// The null check is on the controller, but the view field is assigned first. Both are
        /// created together, so the view is non-null whenever the controller is.
        /// </summary>
        public void ShowPlaylistSetup()
        {
            if (playlistSetupController == null)
            {
                playlistSetupView = new PlaylistSetupView();
                playlistSetupView.Dock = DockStyle.Fill;
                container.Get<IMainFormView>().AddRightPaneView(playlistSetupView);

                playlistSetupController = new PlaylistSetupController();
                playlistSetupController.Start(playlistSetupView);
            }
            DisplayView(playlistSetupView);
        }

        public void ShowSubscriptionsSetup()
        {
            if (subscriptionSetupController == null)
            {
                subscriptionSetupView = new SubscriptionSetupView();
                subscriptionSetupView.Dock = DockStyle.Fill;
                container.Get<IMainFormView>().AddRightPaneView(subscriptionSetupView);

                subscriptionSetupController = new SubscriptionSetupController();
                subscriptionSetupController.Start(subscriptionSetupView);
            }

            DisplayView(subscriptionSetupView);
        }

        /// <summary>
        /// The server address comes from the PodcastServer app setting, with the bundled resource
        /// URL as the fallback when that setting is missing or empty.
        /// </summary>
        public void ShowSearch()
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();
            if (podcastSearchController == null)
            {
                string server = System.Configuration.ConfigurationManager.AppSettings["PodcastServer"];
                if (string.IsNullOrEmpty(server))
                {
                    server = LanviRo.Desktop.Forms.Properties.Resources.PodcastHomeUrl;
                }
                podcastSearchController = new PodcastSearchController(server, @"Webpages\podcast-offline.html", @"Webpages\podcast-IE6Warning.html");
                container.Get<ControllerManager>().Add(podcastSearchController);
                mainFormView.AddRightPaneView(podcastSearchController.ViewControl);
            }
            DisplayView(podcastSearchController.ViewControl);
        }

        public void ShowApps()
        {
            if (appsController == null)
            {
                InitApps();
            }
            DisplayView(appsController.ViewControl);
        }

        /// <summary>
        /// Navigates the apps browser to a path relative to its server. With switchView false the
        /// page loads in the background without changing which view is visible.
        /// </summary>
        public void ShowApp(string relativeUrl, bool switchView)
        {
            if (appsController == null)
            {
                InitApps();
            }
            appsController.NavigateRelative(relativeUrl);
            if (switchView)
            {
                DisplayView(appsController.ViewControl);
            }
        }

        /// <summary>
        /// Creates the apps browser on the AppsServer setting, falling back to the bundled resource
        /// URL, and registers it. It is used by both ShowApps and ShowApp, so whichever runs first
        /// builds it.
        /// </summary>
        private void InitApps()
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();
            string server = System.Configuration.ConfigurationManager.AppSettings["AppsServer"];
            if (string.IsNullOrEmpty(server))
            {
                server = LanviRo.Desktop.Forms.Properties.Resources.AppsHomeUrl;
            }
            appsController = new BrowserController(server, @"Webpages\apps-offline.html", @"Webpages\apps-IE6Warning.html");
            container.Get<ControllerManager>().Add(appsController);
            mainFormView.AddRightPaneView(appsController.ViewControl);
        }

        /// <summary>
        /// The store controller is started on every call, and its docked control is added to the
        /// pane only the first time.
        /// </summary>
        public void ShowStore()
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();
            if (storeController == null)
            {
                storeController = new StoreController();
                storeController.Start();
                storeController.ViewControl.Dock = DockStyle.Fill;
                mainFormView.AddRightPaneView(storeController.ViewControl);
            }
            else
            {
                storeController.Start();
            }
            DisplayView(storeController.ViewControl);
        }

        /// <summary>
        /// The controller is fetched from the container on every call, but it is added to the
        /// ControllerManager only together with the first creation of the view.
        /// </summary>
        public void ShowPictureView()
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();
            PictureViewController pictureViewController = container.Get<PictureViewController>();
            if (pictureView == null)
            {
                pictureView = container.Get<IPictureView>();
                ControllerManager controllerManager = container.Get<ControllerManager>();
                controllerManager.Add(pictureViewController);

                ((UserControl)pictureView).Dock = DockStyle.Fill;
                mainFormView.AddRightPaneView((UserControl)pictureView);
            }
            DisplayView((UserControl)pictureView);
        }

        /// <summary>
        /// The video view is added to the full pane and shown directly, bypassing DisplayView.
        /// lastVisibleView stays unchanged and the previous view is not hidden.
        /// </summary>
        public void ShowVideoView()
        {
            IMainFormView mainFormView = container.Get<IMainFormView>();
            if (videoView == null)
            {
                videoView = container.Get<IVideoView>();
                ((UserControl)videoView).Dock = DockStyle.Fill;
                mainFormView.AddFullPaneView((UserControl)videoView);
            }
            mainFormView.ShowRightPaneView((UserControl)videoView);
        }

        /// <summary>
        /// Hides the video view only if it has been created. It is a no-op before the first
        /// ShowVideoView.
        /// </summary>
        public void HideVideoView()
        {
            if (videoView != null)
            {
                IMainFormView mainFormView = container.Get<IMainFormView>();
                mainFormView.HideRightPaneView((UserControl)videoView);
            }
        }

        /// <summary>
        /// The device is set and the controller restarted on every call, so reopening the view for
        /// another device rebinds it to that device.
        /// </summary>
        public void ShowSyncView(DeviceEventArgs deviceEventArgs)
        {
            SyncDeviceController syncDeviceController = container.Get<SyncDeviceController>();
            IMainFormView mainFormView = container.Get<IMainFormView>();
            if (syncDeviceView == null)
            {
                syncDeviceView = container.Get<ISyncDeviceView>();
                ControllerManager controllerManager = container.Get<ControllerManager>();
                controllerManager.Add(syncDeviceController);
                mainFormView.AddRightPaneView((UserControl)syncDeviceView);
            }
            syncDeviceController.SetDevice(deviceEventArgs.Device);
            syncDeviceController.Start();
            DisplayView((UserControl)syncDeviceView);
        }

        /// <summary>
        /// The controller comes from DTInject.Kernel and the view from the container. Only the
        /// first call registers the controller and adds the view to the pane.
        /// </summary>
        public void ShowDeviceAuthenticationView(DeviceEventArgs deviceEventArgs)
        {
            DeviceAuthenticationController deviceAuthenticationController = DTInject.Kernel.Get<DeviceAuthenticationController>();
            IMainFormView mainFormView = container.Get<IMainFormView>();
            if (deviceAuthenticationView == null)
            {
                deviceAuthenticationView = container.Get<DeviceAuthenticationView>();
                ControllerManager controllerManager = container.Get<ControllerManager>();
                controllerManager.Add(deviceAuthenticationController);
                mainFormView.AddRightPaneView(deviceAuthenticationView);
            }
            deviceAuthenticationController.Device = deviceEventArgs.Device;
            deviceAuthenticationController.Start();
            DisplayView(deviceAuthenticationView);
        }

        /// <summary>
        /// When called off the UI thread, the call re-enters itself on the authentication view's
        /// thread through Invoke and returns. Only then does it switch to the sync view, and only
        /// if the authentication view is the current one.
        /// </summary>
        public void ShowSyncViewIfAuthenticationViewIsVisible(IDevice device)
        {
            DeviceAuthenticationView deviceAuthenticationView = DTInject.Kernel.Get<DeviceAuthenticationController>().View;
            if (deviceAuthenticationView.InvokeRequired)
            {
                deviceAuthenticationView.Invoke(new MethodDelegate1<IDevice>(ShowSyncViewIfAuthenticationViewIsVisible), new object[] { device });
                return;
            }
            // Reference comparison with the view held by the controller from DTInject.Kernel, not
            // with the cached field.
            if (lastVisibleView == deviceAuthenticationView)
            {
                ShowSyncView(new DeviceEventArgs(device));
            }
        }

        public object CurrentView
        {
            get { return lastVisibleView; }
        }

        /// <summary>
        /// Reads the view's own IsVisible rather than lastVisibleView, because the video view never
        /// goes through DisplayView.
        /// </summary>
        public bool IsVideoViewShowing
        {
            get
            {
                if( videoView == null )
                {
                    return false;
                }

                return videoView.IsVisible;
            }
        }

        public bool IsDeviceAuthenticationViewShowing
        {
            get
            {
                return lastVisibleView == DTInject.Kernel.Get<DeviceAuthenticationController>().View;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Asking for the view that is already current returns early, so it is not hidden.
        /// Otherwise the new view is shown before the old one is hidden. For example, going from
        /// apps to store shows store, hides apps and records store.
        /// </summary>
        private void DisplayView(UserControl view)
        {
            if (view == lastVisibleView)
            {
                return;
            }
            IMainFormView mainFormView = container.Get<IMainFormView>();
            mainFormView.ShowRightPaneView(view);
            if (lastVisibleView != null)
            {
                mainFormView.HideRightPaneView(lastVisibleView);
            }
            lastVisibleView = view;
        }

        #endregion

        #region Overrides of DisposableBase

        /// <summary>
        /// Only the store controller and the two setup views are disposed here, and each field is
        /// nulled after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (storeController != null)
            {
                storeController.Dispose();
                storeController = null;
            }
            if (playlistSetupView != null)
            {
                playlistSetupView.Dispose();
                playlistSetupView = null;
            }
            if (subscriptionSetupView != null)
            {
                subscriptionSetupView.Dispose();
                subscriptionSetupView = null;
            }
        }

        #endregion
    }
}
