/*
 * Keeps one DeviceWindow per device id, driven by the show and close events of a DevicesViewModel
 * once Start subscribes to them. Windows are created on first show and reused afterwards, and a
 * window still in the dictionary is hidden rather than closed when the user closes it, so a later
 * show brings the same window back. In Replace mode a window stored under ConnectWindowId can be
 * re-keyed to the device id, so one window carries over instead of a second one opening. Instance
 * is a lazily created singleton, and all state lives in the windows dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using LanviRo.Light.ViewModel;
using System.Windows.Shell;

namespace LanviRo.Light
{
  internal class DeviceWindowManager
  {
    /// <summary>
    /// Key under which a window is stored when a view model's DeviceId equals this value;
    /// FindMatchingWindow can move that window to another device id.
    /// </summary>
    private const string ConnectWindowId = "C23194BE-0423-4A8C-9EE2-498A49B090B7";

    private static readonly Lazy<DeviceWindowManager> instance =
      new Lazy<DeviceWindowManager> (() => new DeviceWindowManager ());
    public static DeviceWindowManager Instance { get { return instance.Value; } }

    private DevicesViewModel devicesViewModel;
    /// <summary>
    /// Maps device id to window; membership here decides whether OnWindowClosing hides a window or
    /// lets it close.
    /// </summary>
    private IDictionary<string, DeviceWindow> windows = new Dictionary<string, DeviceWindow> ();

    private DeviceWindowManager () { }

    /// <summary>
    /// Handlers are attached before devicesViewModel.Start, so events raised from Start itself
    /// reach them.
    /// </summary>
    public void Start (DevicesViewModel viewModel)
    {
      this.devicesViewModel = viewModel;
      devicesViewModel.ShowDeviceView += OnShowDeviceView;
      devicesViewModel.CloseDeviceView += OnCloseDeviceView;
      devicesViewModel.Start ();
    }

    private void OnCloseDeviceView (object sender, DeviceViewModelEventArgs e)
    {
      CloseWindow (e.ViewModel.DeviceId);
    }

    private void OnShowDeviceView (object sender, DeviceViewModelEventArgs e)
    {
      ShowWindow (e.ViewModel, e.Mode);
    }

    private void ShowWindow (IDeviceViewModel viewModel, WindowMode mode)
    {
      DeviceWindow window = null;
      // Replace mode first tries to reuse the connect window or the device's own window, whichever
      // FindMatchingWindow keeps.
      if (mode == WindowMode.Replace) {
        window = FindMatchingWindow (viewModel);
      }
      if (window == null) {
        // A new window gets the Closing hook that turns closes into hides; an existing one is
        // reused and the view model is told whether it is currently visible.
        if (!windows.ContainsKey (viewModel.DeviceId)) {
          window = new DeviceWindow ();
          window.Closing += OnWindowClosing;
          windows[viewModel.DeviceId] = window;
        }
        else {
          window = windows[viewModel.DeviceId];
          viewModel.IsWindowVisible = window.IsVisible;
        }
      }
      window.DataContext = viewModel;
      // In Hidden mode the view model is only bound to the window; the window is not shown or
      // brought forward.
      if (mode != WindowMode.Hidden) {
        if (window.WindowState == WindowState.Minimized) {
          SystemCommands.RestoreWindow (window);
        }
        // Setting Topmost before Show and clearing it after brings the window in front of others
        // without leaving it pinned on top.
        window.Topmost = true;
        window.Show ();
        window.Topmost = false;
        window.Activate ();
      }
    }

    /// <summary>
    /// Returns null only when neither a connect window nor a device window exists; otherwise the
    /// kept window ends up stored under the device id. Example: only a connect window exists, so
    /// PickWindow returns it, CloseWindow(DeviceId) finds nothing to close, and the window moves
    /// from ConnectWindowId to DeviceId.
    /// </summary>
    private DeviceWindow FindMatchingWindow (IDeviceViewModel viewModel)
    {
      DeviceWindow connectWindow;
      windows.TryGetValue (ConnectWindowId, out connectWindow);
      DeviceWindow deviceWindow;
      windows.TryGetValue (viewModel.DeviceId, out deviceWindow);
      DeviceWindow window;
      // When the two lookups differ, one window is kept and the other is closed through
      // CloseWindow, which also removes its dictionary entry.
      if (connectWindow != deviceWindow) {
        window = PickWindow (connectWindow, deviceWindow);
        if (window != null) {
          CloseWindow (window == connectWindow ? viewModel.DeviceId : ConnectWindowId);
        }
      }
      else {
        // Both lookups found the same window, or both found nothing.
        window = connectWindow;
      }
      if (window != null) {
        // The connect key is dropped so the same window is not listed under two ids.
        if (window == connectWindow) {
          windows.Remove (ConnectWindowId);
        }
        windows[viewModel.DeviceId] = window;
      }
      return window;
    }

    /// <summary>
    /// Prefers the only existing window, then an active one (device window first), then a visible
    /// device window, and otherwise the connect window.
    /// </summary>
    private DeviceWindow PickWindow (DeviceWindow connectWindow, DeviceWindow deviceWindow)
    {
      if (connectWindow == null) {
        return deviceWindow;
      }
      if (deviceWindow == null) {
        return connectWindow;
      }
      if (deviceWindow.IsActive) {
        return deviceWindow;
      }
      if (connectWindow.IsActive) {
        return connectWindow;
      }
      if (deviceWindow.IsVisible) {
        return deviceWindow;
      }
      return connectWindow;
    }

    private void CloseWindow (string id)
    {
      if (windows.ContainsKey (id)) {
        DeviceWindow window = windows[id];
        // The entry is removed before Close so that OnWindowClosing no longer finds the window and
        // lets the close go through.
        windows.Remove (id);
        window.Close ();
      }
    }

    private void OnWindowClosing (object sender, CancelEventArgs e)
    {
      DeviceWindow window = (DeviceWindow)sender;
      // A window still registered is hidden and its close cancelled; an unregistered one closes
      // and its handler is detached.
      if (windows.Values.Contains (window)) {
        e.Cancel = true;
        window.Hide ();
        return;
      }
      window.Closing -= OnWindowClosing;
    }
  }
}
