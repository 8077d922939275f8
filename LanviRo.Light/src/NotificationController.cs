/*
 * Runs the notification-area icon and the windows it opens: a status popup placed next to the
 * icon, plus diagnostics, upgrade, about and instructions windows. The constructor builds the view
 * model and commands that need no UI; Start then creates the icon, windows, right-click menu,
 * desktop mouse hook and library observer, and sets started last, which the icon handlers check
 * before acting. A click on the icon shows the popup when it is off-screen, and a press on the
 * icon or a click elsewhere on the desktop hides it again. A double-click opens a device view or
 * the instructions window. Stop unhooks and disposes what Start created, so it expects Start to
 * have run.
 */
using LanviRo.Light.Command;
using LanviRo.Light.Controls;
using LanviRo.Light.ViewModel;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Windows.Shell;
using Standard;

using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace LanviRo.Light
{
  internal class NotificationController
  {
    private NotifyIconEx icon;
    private StatusNotificationWindow notificationWindow;
    private DiagnosticsDialog diagnosticsWindow;
    private UpgradeWindow upgradeWindow;
    private DesktopMouseHook mouseHook;
    private StatusNotificationViewModel notificationVM;
    private DiagnosticsViewModel diagnosticsVM;
    private UpgradeViewModel upgradeVM;
    private NotifyIconMenu menu;





    private LibraryObserver libraryObserver;
    // Commands
    private TogglePrefsCommand syncAlertPrefsCmd;
    private TogglePrefsCommand airSyncAlertPrefsCmd;
    private TogglePrefsCommand iTunesPrefsCmd;
    private TogglePrefsCommand wmpPrefsCmd;
    private NavigateUrlCommand helpCmd;
    private ICommand aboutCmd;
    /// <summary>
    /// Created on the first double-click made while no devices are listed, then reused.
    /// </summary>
    private InstructionsWindow instructionsWindow;

    /// <summary>
    /// Set at the end of Start; until then the icon handlers return early, because the popup and
    /// menu they touch do not exist yet.
    /// </summary>
    private bool started;

    public NotificationController (DevicesViewModel devicesVM)
    {
      notificationVM = new StatusNotificationViewModel (devicesVM);
      // Closing goes through HideStatusNotification, so the desktop mouse hook stops together with
      // the popup.
      notificationVM.CloseCommand = new RelayCommand (() => HideStatusNotification ());
      syncAlertPrefsCmd = new TogglePrefsCommand (TogglePrefsCommand.SYNC_ALERTS);
      airSyncAlertPrefsCmd = new TogglePrefsCommand (TogglePrefsCommand.AIRSYNC_ALERTS);
      iTunesPrefsCmd = new TogglePrefsCommand (TogglePrefsCommand.LOAD_ITUNES);
      wmpPrefsCmd = new TogglePrefsCommand (TogglePrefsCommand.LOAD_WMP);
      helpCmd = new NavigateUrlCommand (Controls.Properties.Resources.HelpWindowsUrl);
      // Each About request builds a new view model and modal window; the view model reports
      // messages through a message box.
      aboutCmd = new RelayCommand (() => {
        var aboutVM = new AboutViewModel ((message) => {
          MessageBox.Show (message, Controls.Properties.Resources.LanviRoWindowCaption);
        });
        var aboutWindow = new AboutWindow ();
        aboutWindow.DataContext = aboutVM;
        aboutWindow.ShowDialog ();
      });
    }

    public void Start ()
    {
      icon = new NotifyIconEx (new Uri ("pack://application:,,,/LanviRo.Light;component/dtapp.ico"));
      icon.MouseDown += OnMouseDown;
      icon.MouseClick += OnMouseClick;
      icon.MouseDoubleClick += OnMouseDoubleClick;
      icon.Text = Controls.Properties.Resources.NotificationAreaIconTooltip;
      icon.Visible = true;

      // Setup the notification popup window
      notificationWindow = new StatusNotificationWindow ();
      notificationWindow.DataContext = notificationVM;
      // The scan command, upgrade view model and library observer get the popup's Dispatcher and
      // the diagnostics view model gets its own window's, so each is created after its window.
      notificationVM.ScanCommand = new ScanForDevicesCommand (notificationWindow.Dispatcher);
      // Balloon commands call into icon, so the icon has to exist before these are created.
      notificationVM.BalloonCommand = new DeviceBalloonCommand ((t, d) => icon.ShowBalloonTip (t, d));
      notificationVM.Start ();
      icon.BalloonClick += notificationVM.OnBalloonClick;
      icon.BalloonShown += notificationVM.OnBalloonShown;
      notificationWindow.RequestShow += OnRequestShow;
      // The popup is shown once here; the handlers below use IsOffScreen to tell whether it is in
      // view.
      notificationWindow.Show ();
      // Save the window handle so that we can bring this window up again
      notificationWindow.StoreWindowHandle (SaveWindowHandle);

      // Setup diagnostics window
      diagnosticsWindow = new DiagnosticsDialog ();
      diagnosticsVM = new DiagnosticsViewModel (diagnosticsWindow.Dispatcher);
      diagnosticsVM.ShowDialog = new RelayCommand (() => { diagnosticsWindow.Show (); });
      diagnosticsVM.CloseDialog = new RelayCommand (() => { diagnosticsWindow.Close (); });
      diagnosticsVM.ShowAlert = new DeviceBalloonCommand ((t, d) => icon.ShowBalloonTip (t, d));
      diagnosticsWindow.DataContext = diagnosticsVM;
      upgradeVM = new UpgradeViewModel (notificationWindow.Dispatcher);
      upgradeVM.ShowBalloonCommand = new DeviceBalloonCommand ((t, d) => icon.ShowBalloonTip (t, d));
      // The upgrade window is built on first request and reused; cancelling hides it rather than
      // closing it, so the same instance can be shown again.
      upgradeVM.ShowWindowCommand = new RelayCommand (() => {
        // Instantiate window if it doesn't already exist
        if (upgradeWindow == null) {
          upgradeWindow = new UpgradeWindow ();
          upgradeVM.CancelUpgradeCommand = new RelayCommand (() => {
            upgradeVM.Cancel ();
            upgradeWindow.Hide ();
          });
          upgradeWindow.DataContext = upgradeVM;
        }
        upgradeWindow.Show ();
      });

      // Setup right-click icon menu
      menu = new NotifyIconMenu (icon);
      menu.AddMenuItem (Controls.Properties.Resources.ManualConnectMenuItem,
        Controls.Properties.Resources.ManualConnectMenuItemOff,
        notificationVM.ConnectCommand);
      menu.AddMenuItem (Controls.Properties.Resources.ScanMenuItem,
        Controls.Properties.Resources.ScanMenuItemOff,
        notificationVM.ScanCommand);
      menu.AddPreferencesMenuItem (Controls.Properties.Resources.MenuItemLoadITunes,
        iTunesPrefsCmd, iTunesPrefsCmd.CurrentValue);
      menu.AddPreferencesMenuItem (Controls.Properties.Resources.MenuItemLoadWMP,
        wmpPrefsCmd, wmpPrefsCmd.CurrentValue);
      menu.AddPreferencesMenuItem ("-");
      // The alert items receive the inverse of the stored preference as their check state, and
      // null stays null; e.g. CurrentValue false is passed as true.
      menu.AddPreferencesMenuItem (Controls.Properties.Resources.MenuItemSyncAlerts,
        syncAlertPrefsCmd, syncAlertPrefsCmd.CurrentValue == null ? null as bool? : !syncAlertPrefsCmd.CurrentValue.GetValueOrDefault ());
      menu.AddPreferencesMenuItem (Controls.Properties.Resources.MenuItemAirSyncAlerts,
        airSyncAlertPrefsCmd, airSyncAlertPrefsCmd.CurrentValue == null ? null as bool? : !airSyncAlertPrefsCmd.CurrentValue.GetValueOrDefault ());
      menu.AddMenuSeparator ();
      menu.AddMenuItem (Controls.Properties.Resources.HelpMenuItem, null, helpCmd);
      menu.AddMenuItem (Controls.Properties.Resources.UpdateMenuItem,
        Controls.Properties.Resources.UpdateMenuItemOff,
        upgradeVM.CheckUpgradeCommand);
      menu.AddMenuItem (Controls.Properties.Resources.AboutMenuItem, null, aboutCmd);
      menu.AddMenuItem (Controls.Properties.Resources.QuitMenuItem, null, notificationVM.QuitCommand);
      // Debug items stay hidden unless the menu is opened with Shift and a right press (see
      // OnMouseDown).
      menu.AddDebugMenuItem (Controls.Properties.Resources.LogAirSyncMenuItem, diagnosticsVM.LogDntpCommand, diagnosticsVM.IsDntpLogging);
      menu.AddDebugMenuItem (Controls.Properties.Resources.OpenLogFile, diagnosticsVM.OpenLogFileCommand);
      menu.AddDebugMenuItem (Controls.Properties.Resources.ResetSyncInfo, diagnosticsVM.ResetSyncInfoCommand);
      menu.AddDebugMenuItem (Controls.Properties.Resources.SendErrorLogMenuItem, diagnosticsVM.ShowDialog);

      // Setup a master mouse hook to listen for desktop wide clicks
      mouseHook = new DesktopMouseHook ();
      mouseHook.DesktopClick += OnDesktopMouseClick;

      libraryObserver = new LibraryObserver (notificationWindow.Dispatcher);
      libraryObserver.LibraryReady += OnLibraryReady;
      // Errors from the library observer are shown as balloon errors on the icon.
      libraryObserver.Start (new BalloonErrorCommand ((t, m) => icon.ShowBalloonError (t, m)));
      started = true;
    }

    private void OnLibraryReady (object sender, EventArgs e) {
      // When the library reports ready, an upgrade check runs with true as its parameter.
      upgradeVM.CheckUpgradeCommand.Execute (true);
    }

    private void OnRequestShow (object sender, EventArgs e) {
      ErrorLog.Default.WriteMessage ("Received request to show tray window");
      // Only acts when the popup is off-screen, so a popup already in view is not moved.
      if (notificationWindow.IsOffScreen) {
        ShowStatusNotification ();
      }
    }

    /// <summary>
    /// Detaches handlers before the observer cleanup, hides the icon before disposing it, and
    /// zeroes the stored window handle before the popup window closes.
    /// </summary>
    public void Stop () {
      mouseHook.DesktopClick -= OnDesktopMouseClick;
      libraryObserver.LibraryReady -= OnLibraryReady;
      libraryObserver.Cleanup ();
      icon.Visible = false;
      icon.Dispose ();
      DtModel.Instance.User.WindowHandleId = 0;
      notificationWindow.Close ();
      notificationVM.Cleanup ();
    }

   	/// <summary>
   	/// Any button but the right one opens the popup when it is off-screen, unless notificationVM
   	/// reports that a balloon was clicked; the method returns false on every path.
   	/// </summary>
   	private bool OnMouseClick (object sender, NotifyIconMouseEventArgs e) {
      if (!started) {
        return false;
      }
  		if (notificationWindow.IsOffScreen && e.Button != MouseButton.Right
        && !notificationVM.BalloonGotClicked) {
  			ShowStatusNotification ();
  		}
  		return false;
  	}

    private void OnMouseDoubleClick (object sender, EventArgs e) {
      DeviceViewModel first = null;
      // Takes the first USB device, or failing that the first device of any kind; e.g. [Wi-Fi A,
      // USB B] opens B, and [Wi-Fi A, Wi-Fi C] opens A.
      foreach (DeviceViewModel dvm in notificationVM.DevicesVM.Devices) {
        if (dvm.Device.Physical == PhysicalProtocol.Usb) {
          first = dvm;
          break;
        }
        else if (first == null) {
          first = dvm;
        }
      }
      if (first != null) {
        first.ShowDeviceViewCommand.Execute (null);
      }
      else
      {
        // With no devices, the instructions window is shown instead, with a NavigateUrlCommand as
        // its DataContext.
        if (instructionsWindow == null) {
          instructionsWindow = new InstructionsWindow ();
          instructionsWindow.DataContext = new NavigateUrlCommand ();
        }
        // Topmost is set around Show and Activate to bring the window to the front, then cleared
        // so it is not pinned there.
        instructionsWindow.Topmost = true;
        instructionsWindow.Show ();
        instructionsWindow.Activate ();
        instructionsWindow.Topmost = false;
      }
    }

    /// <summary>
    /// Debug menu items are hidden again on every press and shown only for a right press with Shift
    /// held. A press while the popup is in view hides it and returns true; otherwise the method
    /// returns false.
    /// </summary>
    private bool OnMouseDown (object sender, NotifyIconMouseEventArgs e) {
      if (!started) {
        return false;
      }
      menu.ShowDebugItem (false);
      // Masking Keyboard.Modifiers with Shift yields a non-zero value only when Shift is down,
      // whatever other modifiers are held.
      if (e.Button == MouseButton.Right && (ModifierKeys.Shift & Keyboard.Modifiers) > 0) {
          menu.ShowDebugItem (true);
      }
      if (!notificationWindow.IsOffScreen) {
        HideStatusNotification ();
        return true;
      }
  		return false;
  	}

  	/// <summary>
  	/// Does nothing before Start has finished, since icon and mouseHook are still null.
  	/// </summary>
  	private void ShowStatusNotification () {
      if (!started) {
        return;
      }
      // Determine where to place the window based on the taskbar bounds
  		Point p = new Point ();
  		Thickness border = SystemParameters2.Current.WindowResizeBorderThickness;


      TaskBarLayout tb = Win32Helper.GetTaskBarLayout ();
      NotifyIconLayout nl = icon.GetLayout (tb);

      // When the icon sits in the overflow fly-out, the popup is placed against the fly-out's
      // bounds instead of the taskbar's.
      Rect bounds = nl.InFlyOut ? nl.Bounds : tb.Bounds;
  		// The popup is centred on the icon along the taskbar and set just outside the bounds, one
  		// resize border away. Example for the default (bottom) case: icon centre X 1000 and width
  		// 300 give X 850; bounds top 1040, border bottom 8 and height 200 give Y 832.
  		switch (tb.Alignment) {
  		case TaskBarAlignment.Left:
  			p.X = bounds.Right + border.Left;
  			p.Y = nl.Center.Y - notificationWindow.ActualHeight / 2;
  			break;
  		case TaskBarAlignment.Top:
  			p.X = nl.Center.X - notificationWindow.Width / 2;
  			p.Y = bounds.Bottom + border.Top;
  			break;
  		case TaskBarAlignment.Right:
  			p.X = bounds.Left - (border.Right + notificationWindow.Width);
  			p.Y = nl.Center.Y - notificationWindow.ActualHeight / 2;
  			break;
  		default:
  			p.X = nl.Center.X - notificationWindow.Width / 2;
  			p.Y = bounds.Top - (border.Bottom + notificationWindow.ActualHeight);
  			break;
  		}
      // The hook starts before the popup shows, so clicks outside it can close it.
      mouseHook.Start ();
  		notificationWindow.Show (p, border);
  	}

    private void HideStatusNotification () {
      // Stopping the hook here keeps it active only while the popup is up.
      mouseHook.Stop ();
  		notificationWindow.Hide ();
  	}

  	private void OnDesktopMouseClick (object sender, DesktopMouseEventArgs e) {
  		// A popup that is hidden or off-screen is left alone.
  		if (!notificationWindow.IsVisible || notificationWindow.IsOffScreen) {
  			return;
  		}
  		// The hook reports device pixels, which are converted to logical units so they can be
  		// compared with WPF bounds.
  		Point loc = DpiHelper.DevicePixelsToLogical (e.ScreenPoint);
      // The popup hides only when the click misses both the popup and the icon, so a click on the
      // icon is handled by OnMouseDown instead.
      if (IsOutsideOfBounds (loc, notificationWindow.RestoreBounds) &&
          IsOutsideOfBounds (loc, icon.GetBounds ())) {
  			HideStatusNotification ();
  		}
  	}

    /// <summary>
    /// Edges count as outside: with bounds 0 to 100, X = 100 is outside.
    /// </summary>
    static private bool IsOutsideOfBounds (Point screenPoint, Rect bounds) {
	    return !(screenPoint.X > bounds.Left && screenPoint.X < bounds.Right
               && screenPoint.Y > bounds.Top && screenPoint.Y < bounds.Bottom);
  	}

    /// <summary>
    /// The write runs on a thread-pool thread, so it may land after this method returns; Stop later
    /// resets the same property to 0.
    /// </summary>
    private void SaveWindowHandle (int windowHandle) {
      System.Threading.ThreadPool.QueueUserWorkItem (delegate {
        DtModel.Instance.User.WindowHandleId = windowHandle;
      });
    }
  }
}
