/*
 * Declares the operations that switch the main window's right pane between library, device,
 * podcast, profile, store, app, picture, video, sync and device sign-in pages. Device and library
 * pages take the event arguments of the device or library item that caused the switch, and the
 * video view can also be hidden again and queried through IsVideoViewShowing.
 */
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Switches the view shown in the right pane of the main window.
    /// </summary>
    public interface IViewManager
    {
        bool IsVideoViewShowing { get; }

        void ShowInitialView();

        void ShowGettingStarted();

        void ShowDeviceGettingStarted(DeviceEventArgs deviceEventArgs);

        void ShowPodcast(LibraryItemEventArgs e);

        void ShowUserProfile();

        void ShowDeviceLibrary(LibraryItemEventArgs libraryItemEventArgs);

        void ShowPersistentLibrary(LibraryItemEventArgs libraryItemEventArgs);

        void ShowPlaylistSetup();

        void ShowSubscriptionsSetup();

        void ShowSearch();

        void ShowApps();

        void ShowApp(string relativeUrl, bool switchView);

        void ShowStore();

        void ShowPictureView();

        void ShowVideoView();

        void HideVideoView();

        void ShowSyncView(DeviceEventArgs deviceEventArgs);

        void ShowDeviceAuthenticationView(DeviceEventArgs deviceEventArgs);

        void ShowSyncViewIfAuthenticationViewIsVisible(IDevice device);
    }
}
