/*
 * Registers the desktop UI's views, controllers, commands and executors with the Ninject kernel
 * when the module is loaded. Load only records bindings, and nothing is built until something asks
 * the kernel for a type, so the ToMethod lambdas can refer to Sidebar wherever its binding sits.
 * Bindings with SingletonBehavior hand every caller the same instance, which is how classes that
 * resolve one another separately still share one object. Three sidebar interfaces are routed to a
 * single Sidebar through factory lambdas.
 */
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Command.Interfaces;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms.Views;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Publishing.Plugins;
using LanviRo.Services;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Ninject.Core;
using Ninject.Core.Behavior;
using Ninject.Core.Activation;


namespace LanviRo.Desktop.Forms
{
    public class PresentationModule : StandardModule
    {
        #region IModule Members

        public override void Load()
        {
            // Singleton because DTDialogBase resolves IMainFormView in its constructor and sends
            // Close, Show and Hide through it, so every dialog reaches the same ContentContainer.
            Bind<IMainFormView>().To<ContentContainer>().Using<SingletonBehavior>();
            // Sidebar is a singleton bound to itself and also serves ISidebarLibraryView,
            // ISidebarUserProfileView and ISidebarDeviceView: each interface resolves to that one Sidebar.
            Bind<Sidebar>().ToSelf().Using<SingletonBehavior>();
            Bind<IDTClipboard>().To<DTClipboard>().Using<SingletonBehavior>();
            Bind<IViewManager>().To<ViewManager>().Using<SingletonBehavior>();

            Bind<ISendView>().To<SendView>();
            Bind<SendController>().ToSelf();

            Bind<IPublishView>().To<PublishView>();
            Bind<PublishController>().ToSelf();

            // The tray view and its controller are both singletons, so the controller and anything
            // else resolving ISystrayView work with one tray object.
            Bind<ISystrayView>().To<SystrayView>().Using<SingletonBehavior>();
            Bind<SystrayController>().ToSelf().Using<SingletonBehavior>();

            Bind<IDownloadFileCommand>().To<DownloadFileCommand>();

            Bind<ICheckForUpdateCommand>().To<CheckForUpdateCommand>().Using<SingletonBehavior>();

            Bind<SidebarLibraryController>().ToSelf().Using<SingletonBehavior>();
            // The lambda runs at resolve time and asks the kernel for Sidebar, so the Sidebar
            // binding's SingletonBehavior is what makes the three interfaces share one object;
            // without it, each interface request would get its own Sidebar.
            Bind<ISidebarLibraryView>().ToMethod(context => context.Kernel.Get<Sidebar>());
            Bind<ISidebarLibraryItem>().To<SidebarLibraryItem>();

            Bind<IPersistentLibraryView>().To<PersistentLibraryView>();
            Bind<IDeviceLibraryView>().To<DeviceLibraryView>();

            Bind<IPersistentLibraryController>().To<PersistentLibraryController>().Using<SingletonBehavior>();
            Bind<IDeviceLibraryController>().To<DeviceLibraryController>().Using<SingletonBehavior>();

            Bind<ISendCommand>().To<SendCommand>();
            Bind<TopMenuController>().ToSelf().Using<SingletonBehavior>();
            Bind<FriendSelectorController>().ToSelf();
            Bind<ISourceFriendsListCommand>().To<SourceFriendsListCommand>();
            Bind<ISendMediaCommand>().To<SendMediaCommand>();
            
            Bind<ControllerManager>().ToSelf().Using<SingletonBehavior>();
            Bind<SidebarUserProfileController>().ToSelf().Using<SingletonBehavior>();
            Bind<ISidebarUserProfileView>().ToMethod(context => context.Kernel.Get<Sidebar>());

            Bind<IDeviceListCommand>().To<DeviceListCommand>();
            Bind<ITopMenuEditCommand>().To<TopMenuEditCommand>();
            Bind<SideBarDeviceController>().ToSelf().Using<SingletonBehavior>();
            Bind<ISidebarDeviceView>().ToMethod(context => context.Kernel.Get<Sidebar>());

            Bind<IPictureView>().To<PictureView>().Using<SingletonBehavior>();
            Bind<PictureViewController>().ToSelf().Using<SingletonBehavior>();
            Bind<IVideoView>().To<VideoView>().Using<SingletonBehavior>();

            Bind<ISyncDeviceView>().To<SyncDeviceView>().Using<SingletonBehavior>();
            Bind<SyncDeviceController>().ToSelf().Using<SingletonBehavior>();
            
            Bind<ISendEmailCommand>().To<SendEmailCommand>();

            // Each executor type resolves to one shared instance, so work handed over from
            // different controllers goes through the same object.
            Bind<SyncExecutor>().ToSelf().Using<SingletonBehavior>();
            Bind<AsyncExecutor>().ToSelf().Using<SingletonBehavior>();

            Bind<AboutUsController>().ToSelf();
            Bind<IAboutUsView>().To<AboutUsView>();

            Bind<UpdateInfoController>().ToSelf().Using<SingletonBehavior>();
            Bind<IUpdateInfoView>().To<UpdateInfoView>();

            Bind<PreferencesController>().ToSelf();

            Bind<IFriendSelector>().To<FriendSelector>();
            // No SingletonBehavior is set here; with one, the first view built would be reused and
            // later ConstructorArgument values, such as the "user" and "thumbnail" passed by
            // UserBadgeController.Start, would go unused.
            Bind<IUserBadgeView>().To<UserBadgeView>();
            Bind<UserBadgeController>().ToSelf();
            Bind<IResultView>().To<ResultView>();

            Bind<SyncExecutorObserver>().ToSelf().Using<SingletonBehavior>();

            Bind<IDeviceUpdateCommand>().To<DeviceUpdateCommand>();
            Bind<DeviceAuthenticationController>().ToSelf().Using<SingletonBehavior>();
            // Bound to itself with no interface, so callers must resolve the concrete view type;
            // both it and its controller are single shared instances.
            Bind<Views.DeviceAuthenticationView>().ToSelf().Using<SingletonBehavior>();

            Bind<ImportController>().ToSelf().Using<SingletonBehavior>();

            Bind<ActivityController>().ToSelf().Using<SingletonBehavior>();

            Bind<IAdapterBindingView>().To<AdapterBindingView>();
            Bind<AdapterBindingController>().ToSelf().Using<SingletonBehavior>();
            Bind<IModeSwitchingView>().To<ModeSwitchingView>();
            Bind<ModeSwitchingController>().ToSelf().Using<SingletonBehavior>();

            Bind<PodcastController>().ToSelf().Using<SingletonBehavior>();
            Bind<PodcastDownloader>().ToSelf().Using<SingletonBehavior>();
            Bind<ISubscriptionDialog>().To<SubscriptionDialog>();

            Bind<StatisticsObserver>().ToSelf().Using<SingletonBehavior>();

            Bind<UpdateCheckCommand>().ToSelf().Using<SingletonBehavior>();
            Bind<UPnPController>().ToSelf().Using<SingletonBehavior>();
        }

        #endregion
    }
}
