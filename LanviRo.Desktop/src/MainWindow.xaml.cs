/*
 * Hosts the WinForms main view inside this WPF window and wires the two together: keyboard events,
 * show, restore, size and location changes, dialogs through DialogManager, and form ownership. It
 * also animates the media player drawer. In a normal window it changes the window height with a
 * storyboard, limited by the space left on the screen, and adds any leftover height to the player
 * row afterwards. When the window is maximized, or when collapsing would go below MinHeight, it
 * animates the player row inside the grid instead. A window-procedure hook reads WM_COPYDATA
 * command lines and subscribes to the feed named by a /subscribe: switch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using System.ComponentModel;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Solbenex.Components.Common;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Forms;
using WpfHelper = LanviRo.Desktop.WpfHelper;
using System.Windows.Controls.Primitives;
using LanviRo.Desktop.Themes;
using LanviRo.Model.Implementation;
using System.Windows.Media.Animation;
using System.Windows.Shell;

using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Controls.WPF;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Controllers;
using IContainer = LanviRo.Model.Interfaces.IContainer;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace LanviRo.Desktop
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>

	public partial class MainWindow
	{
		/// <summary>
		/// Lets AnimatePlayer queue itself on the dispatcher when called from another thread.
		/// </summary>
		private delegate void AnimatePlayerInvoker(bool open);

		private const int animationDurationMilli = 300;

		/// <summary>
		/// The empty default handlers mean raising the event needs no null check and returns false
		/// when nobody subscribes; with subscribers, the value returned is that of the last one
		/// added.
		/// </summary>
		public event KeyDownHandler KeyboardKeyDown = delegate { return false; };
		public event KeyDownHandler KeyboardKeyUp = delegate { return false; };

		private ContentContainer mainView;
		private readonly IContainer container;
		private WindowsFormsHost wfHost;
		private DialogManager dialogManager;
		private readonly WindowInteropHelper interopHelper;
	    private SaveWindowState windowState;

		// animation stuff
		private readonly DoubleAnimation windowAnimation = new DoubleAnimation();
		/// <summary>
		/// Animates this window's Height through the name registered in InitAnimations.
		/// </summary>
		private readonly Storyboard windowStoryboard = new Storyboard();
		/// <summary>
		/// The drawer state last requested through AnimatePlayer.
		/// </summary>
		private bool drawerIsExpanded;
		/// <summary>
		/// Height the window could not grow by because the screen ran out of space; it is added to
		/// the player row once the window animation completes.
		/// </summary>
		private double remainingAnimHeight;
		/// <summary>
		/// Blocks a new drawer animation while one is running; the completion handlers clear it.
		/// </summary>
		private bool isDrawerAnimating;
		private readonly object animationLock = new object();


		public TopMenuView TopMenuView
		{
			get { return mainView.TopMenuView; }
		}

		public MainWindow()
		{
			InitializeComponent();
			ErrorLog.Default.WriteMessage("MainWindow: done initializing components...");
			
			container = DTInject.Kernel.Get<IContainer>();
			
			interopHelper = new WindowInteropHelper(this);
			ErrorLog.Default.WriteMessage("MainWindow: interop helper created");
			
			InitStrings();
			InitLayout();
			InitWinFormsHosting();
			InitAnimations();
			RegisterEvents();

			ErrorLog.Default.WriteMessage("MainWindow created");
		}

		public void BeginInvokeOnMainThread(MethodDelegate method)
		{
			// Runs the method synchronously when already on the UI thread; otherwise it queues the
			// call at Normal priority and returns without waiting.
			if (Dispatcher.Thread == Thread.CurrentThread)
				method();
			else
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, method);

		}

		private void InitStrings()
		{
			Title = ThemeManager.Instance.GetString("lanviRoCaption");
		}

		private void InitLayout()
		{
            windowState = new SaveWindowState(Name, this);

			// always start out collapsed
			var settings = DtModel.Instance.UserPreferences;
			// A saved height with the drawer open includes the expanded player, so the difference
			// is taken off, but never below MinHeight; for example Height 700, expanded 250 and
			// collapsed 50 give 500.
			if (settings.MediaPlayerDrawerOpen)
			{
				var deltaHeight = mediaPlayerControl.ExpandedHeight - mediaPlayerControl.CollapsedHeight;
				var newHeight = Height - deltaHeight;
				Height = (newHeight >= MinHeight) ? newHeight : MinHeight;
			}
			settings.MediaPlayerDrawerOpen = false;

			var playerHeight = mediaPlayerControl.CollapsedHeight;

					// The player row is fixed at the collapsed height and the host row takes the
					// rest.
					playerRow.Height = new GridLength(playerHeight, GridUnitType.Pixel);
					hostRow.Height = new GridLength(1, GridUnitType.Star);

				UpdateLayout();

			ErrorLog.Default.WriteMessage("MainWindow: layout initialized");
		}

		private void InitWinFormsHosting()
		{

			mainView = (ContentContainer)container.Get<IMainFormView>();
			
			mainView.WindowShow += mainView_WindowShow;
			mainView.Restore += mainView_Restore;
			mainView.PumpEvents += mainView_PumpEvents;
			mainView.RequestFormOwnership += mainView_RequestFormOwnership;
			
			mainView.KeyboardKeyDown += WindowsFormKeyDown;
			mainView.KeyboardKeyUp += WindowsFormKeyUp;
			
			mainView.CaptionHeight = (int) SystemParameters.CaptionHeight;

			// DialogManager subscribes to mainView's dialog events, so mainView must already exist
			// here.
			dialogManager = new DialogManager(mainView, this);

			wfHost = new ExtendedWindowsFormsHost();
			wfHost.Child = mainView;
			wfHost.FontFamily = new FontFamily("Microsoft Sans Serif");
			wfHost.FontSize = 11;
			wfHost.Foreground = new SolidColorBrush(Color.FromRgb(32, 32, 32));

			hostBorder.Child = wfHost;

			CommonFunctions.MainApplicationControl = mainView;

			ErrorLog.Default.WriteMessage("MainWindow: WinForms hosting initialized");
		}

		private void InitAnimations()
		{
			// The storyboard targets the window by name, which needs a name scope on the window.
			NameScope.SetNameScope(this, new NameScope());
			RegisterName(Name, this);
			
			// HoldEnd keeps the final height until OnWindowStoryboardCompleted copies it into
			// Height and removes the storyboard.
			windowAnimation.FillBehavior = FillBehavior.HoldEnd;
			windowAnimation.AccelerationRatio = 0.2;
			windowAnimation.DecelerationRatio = 0.1;
			windowStoryboard.Children.Add(windowAnimation);
			Storyboard.SetTargetName(windowAnimation, Name);
			Storyboard.SetTargetProperty(windowAnimation, new PropertyPath(HeightProperty));

			ErrorLog.Default.WriteMessage("MainWindow: animations created");
		}

		private void RegisterEvents()
		{
			Loaded += MainWindow_Loaded;
			Activated += MainWindow_Activated;
			SizeChanged += MainWindow_SizeChanged;
			LocationChanged += MainWindow_LocationChanged;
			windowStoryboard.Completed += OnWindowStoryboardCompleted;
		}

		// Handles key control events sent to this form
		bool WindowsFormKeyDown(KeyboardEvent keyboardEvent)
		{
			return KeyboardKeyDown(keyboardEvent);
		}

		bool WindowsFormKeyUp(KeyboardEvent keyboardEvent)
		{
			return KeyboardKeyUp(keyboardEvent);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			// Keys from the hosted WinForms content reach KeyboardKeyDown through
			// WindowsFormKeyDown, so they are not raised again here.
			if (e.OriginalSource is ExtendedWindowsFormsHost)
				return;

			e.Handled = KeyboardKeyDown(KeyboardUtility.TranslateKeyboardEvent(e));

			// Ctrl+F10 opens the AirSync dialog and marks the key handled, whatever the
			// subscribers returned.
			if (e.KeyboardDevice.IsKeyDown(Key.F10) && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
			{
				ManualDeviceConnectController.PresentAirSyncDialog();
				e.Handled = true;
			}
			
			
			base.OnPreviewKeyDown(e);
		}

		protected override void OnPreviewKeyUp(KeyEventArgs e)
		{
			if (e.OriginalSource is ExtendedWindowsFormsHost)
				return;

			e.Handled = KeyboardKeyUp(KeyboardUtility.TranslateKeyboardEvent(e));

			base.OnPreviewKeyUp(e);
		}

		void mainView_RequestFormOwnership(object sender, FormOwnershipEventArgs e)
		{
			WpfHelper.SetReverseOwner(e.ChildForm, this);
		}

		void mainView_Restore(object sender, EventArgs e)
		{
			// Restore can be raised from another thread; off the UI thread it queues itself on the
			// dispatcher with the same arguments.
			if (Dispatcher.Thread == Thread.CurrentThread)
			{
				if (WindowState == WindowState.Minimized)
					SafeNativeMethods.RestoreWindow(interopHelper.Handle);
			}
			else
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler(mainView_Restore), sender, e);
		}

		private void mainView_WindowShow(object sender, WindowShowEventArgs e)
		{
			if (e.WindowShow)
				Show();
			else
				Hide();
		}

		private static void mainView_PumpEvents(object sender, EventArgs e)
		{
			DispatcherHelper.DoEvents();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			mainView.SaveSplitPosition();

			dialogManager.Close();

			base.OnClosing(e);
		}

		private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			mainView.WindowSize = new System.Drawing.Size((int)layoutRoot.ActualWidth, (int)layoutRoot.ActualHeight);
		}

		private void MainWindow_LocationChanged(object sender, EventArgs e)
		{
			// Turns the window's outer position into the client origin by adding the resize border
			// widths and the caption height.
			mainView.WindowLocation = new System.Drawing.Point((int) (Left + SystemParameters.ResizeFrameVerticalBorderWidth), (int) (Top + SystemParameters.CaptionHeight + SystemParameters.ResizeFrameHorizontalBorderHeight));
		}

		private void MainWindow_Activated(object sender, EventArgs e)
		{
			if ((object) mainView != null)
				mainView.FireWindowActivated();
		}

		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			StartupProfiler.LogTimeSinceStartup("Main window loaded");
			// The window handle exists by Loaded, so the view is given it before it loads its
			// content.
			mainView.Handle = interopHelper.Handle;
			mainView.LoadContent(container);
		}

		public void AnimatePlayer(bool expand)
		{
			// Requests for the state already reached are ignored.
			if (drawerIsExpanded == expand)
				return;

			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new AnimatePlayerInvoker(AnimatePlayer), expand);
				return;
			}
			if (WindowState == WindowState.Minimized)
				return;

			// A maximized window cannot grow, so the row inside the grid is resized instead.
			if (WindowState == WindowState.Maximized)
				AnimateGrid(expand);
			else
			{
				AnimateWindow(expand);
			}


			drawerIsExpanded = expand;
		}


		private void AnimateGrid(bool expand)
		{
			// The check and the set happen under one lock, so two callers cannot both start an
			// animation.
			lock (animationLock)
			{
				if (isDrawerAnimating)
					return;

				isDrawerAnimating = true;
			}

			mediaPlayerControl.EnableToggle(false);

			var animation = new GridLengthAnimation();
			animation.FillBehavior = FillBehavior.HoldEnd;
			animation.Completed += OnAnimateGridCompleted;
			var toHeight = 0d;
			if (expand)
				toHeight = mediaPlayerControl.ExpandedHeight;
			else
				toHeight = mediaPlayerControl.CollapsedHeight;

			// Animates from the row's current height to the target pixel height over 300 ms.
			animation.From = playerRow.Height;
			animation.To = new GridLength(toHeight, GridUnitType.Pixel);
			animation.Duration = new Duration(TimeSpan.FromMilliseconds(animationDurationMilli));
			playerRow.BeginAnimation(RowDefinition.HeightProperty, animation);
		}

		private void OnAnimateGridCompleted(object sender, EventArgs e)
		{
			hostRow.Height = new GridLength(1, GridUnitType.Star);
			UpdateLayout();
			InvalidateMeasure();
			// Removes the animation clock so the row's Height is no longer held by the animation,
			// then fixes the row in pixels at the size it reached.
			playerRow.ApplyAnimationClock(RowDefinition.HeightProperty, null);
			playerRow.Height = new GridLength(playerRow.ActualHeight, GridUnitType.Pixel);
			isDrawerAnimating = false;
			mediaPlayerControl.EnableToggle(true);
		}

		private void AnimateWindow(bool expand)
		{
			lock (animationLock)
			{
				if (isDrawerAnimating)
					return;

				// Collapsing would take the window below MinHeight, so the grid is animated
				// instead; this nested call takes the same lock again, which the same thread is
				// allowed to do.
				if (drawerIsExpanded && (Height - mediaPlayerControl.DeltaHeight < MinHeight))
				{
					AnimateGrid(expand);
					return;
				}

				isDrawerAnimating = true;
			}

			mediaPlayerControl.EnableToggle(false);

			// Freezing the host row in pixels and giving the player row the star space sends any
			// change in window height entirely to the player row.
			hostRow.Height = new GridLength(hostRow.ActualHeight, GridUnitType.Pixel);
			playerRow.Height = new GridLength(1, GridUnitType.Star);

			UpdateLayout();

			double toHeight = ActualHeight;
			var duration = animationDurationMilli;
			if (expand)
			{
				var excessHeight = (mediaPlayerControl.ExpandedHeight - mediaPlayerControl.CollapsedHeight);
				// get the screen the window is located in
				var windowScreen = Screen.FromHandle(interopHelper.Handle);
				// Space left below the window on its screen; it is negative if the window already
				// reaches past the working area.
				var desktopHeight = windowScreen.WorkingArea.Height - (Top + ActualHeight);
				if (desktopHeight >= excessHeight)
				{
					toHeight += excessHeight;
					remainingAnimHeight = 0;
				}
				else
				{
					if (desktopHeight >= 0)
					{
						toHeight += desktopHeight;
						// For example, with an excess of 200 and 120 px free, the window grows by
						// 120 in 300*120/200 = 180 ms, and 80 is kept for the player row.
						duration = (int)((desktopHeight / excessHeight) * animationDurationMilli);
						remainingAnimHeight = excessHeight - desktopHeight;
					}
					else
						remainingAnimHeight = excessHeight;
				}
			}
			else
			{
				// Shrinks the window by the player's extra height above its collapsed size.
				toHeight -= playerRow.ActualHeight - mediaPlayerControl.CollapsedHeight;
			}

			windowAnimation.To = toHeight;
			windowAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
			windowStoryboard.Begin(this, HandoffBehavior.SnapshotAndReplace, true);

		}

		private void OnWindowStoryboardCompleted(object sender, EventArgs e)
		{
			// Copies the held end value into Height so the window keeps its animated size.
			Height = (double) windowAnimation.To;
			InvalidateMeasure();
			UpdateLayout();

			playerRow.Height = new GridLength(playerRow.ActualHeight, GridUnitType.Pixel);
			hostRow.Height = new GridLength(1, GridUnitType.Star);

			// Removing the storyboard returns Height to its base value, so the actual height is
			// read first and written back afterwards.
			var currentHeight = ActualHeight;
			windowStoryboard.Remove(this);
			Height = currentHeight;

			// Gives the player row the height the screen could not give the window, so the drawer
			// still opens fully inside the window.
			playerRow.Height = new GridLength(playerRow.ActualHeight + remainingAnimHeight, GridUnitType.Pixel);
			remainingAnimHeight = 0;

			isDrawerAnimating = false;
			mediaPlayerControl.EnableToggle(true);
			

		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// The hook can be added only here, once the window's HWND exists.
			var source = PresentationSource.FromVisual(this) as HwndSource;
			if (source != null) 
				source.AddHook(WndProc);
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				//WM_COPYDATA message 
				case SafeNativeMethods.WM_COPYDATA:
					var cp = (SafeNativeMethods.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(SafeNativeMethods.COPYDATASTRUCT));
					if (cp.cbData > 0)
					{
						handled = true;
						try
						{
							// cbData counts bytes, so it is divided by the system character size
							// to get the number of characters.
							var strData = Marshal.PtrToStringAuto(cp.lpData, cp.cbData / Marshal.SystemDefaultCharSize);
							// The payload text is the other instance's whole command line; the subscription is
							// the value of its /subscribe: switch.
							var match = System.Text.RegularExpressions.Regex.Match(strData, "/subscribe:([^\"\\s]+)");
							var startupSubscription = match.Success ? match.Groups[1].Value : null;
							// A missing or empty switch value leaves the message handled but does
							// nothing.
							if (!string.IsNullOrEmpty(startupSubscription)) 
								LanviRo.Desktop.Command.SubscribePodcastCommand.SimpleSubscribe(startupSubscription);
						}
						catch { }
					}
					break;
			}
			// Returns zero for every message; handled is set only for a non-empty WM_COPYDATA, so
			// all other messages keep their default processing.
			return IntPtr.Zero;
		}

		internal IMediaPlayerView PlayerView
		{
			get { return mediaPlayerControl; }
		}
	}
}
