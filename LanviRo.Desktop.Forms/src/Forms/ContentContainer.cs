/*
 * Builds the main window content: a split container with a sidebar on the left, a library pane on
 * the right, and a top strip holding the menu and a library-load indicator. LoadContent stores the
 * dependency container and starts a 100 ms timer; each tick of ApplicationLoad runs one startup
 * step guarded by a flag, so the steps run in a fixed order with the UI pumping messages between
 * them, and a final tick shows library load progress and stops the timer. Window-level requests
 * such as showing dialogs, showing or hiding the window and taking form ownership are raised as
 * events for a host window to handle. Raw window messages are relayed to subscribers, and key
 * messages are turned into KeyboardKeyDown/KeyboardKeyUp events unless the focused control takes
 * text input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Views;
using LanviRo.Desktop.Controls;
using LanviRo.Model;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Ninject.Core;
using System.Configuration;
using System.Threading;
using Infragistics.Win.AppStyling;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Classes;

namespace LanviRo.Desktop.Forms
{
	public partial class ContentContainer : UserControl, IMainFormView, IWndProcMessageRelay
	{
		private Sidebar sideBarView;
		private ActivityView activityView;
		private SystrayController systrayController;
		private LanviRo.Model.Interfaces.IContainer container;
		private SidebarLanviRoController sidebarLanviRoController;
		private TopMenuController topMenuController;
		private UPnPController upnpController;
		private System.Windows.Forms.Timer idleTimer;
		/// <summary>
		/// Apart from upnpLoaded, each startup flag is set before its step runs, so a step that
		/// throws is not retried on the next tick; upnpLoaded is set after Start and would be
		/// retried.
		/// </summary>
		private bool sidebarLoaded;
		private bool menuLoaded;
		private bool sideBarUserProfileLoaded;
		private bool systrayIconLoaded;
		private bool libraryItemsLoaded;
		private bool sideBarDevicesLoaded;
		private bool podcastControllerLoaded;
		private bool lastItemsLoaded;
		private bool upnpLoaded;

		/// <summary>
		/// Maps the interface's Visible onto the control's own Visible property.
		/// </summary>
		bool IMainFormView.Visible {
		  get { return Visible; }
		  set { Visible = value; }
		}
		/// <summary>
		/// InitializeComponent must run first because it creates mainSplitContainer; the saved
		/// splitter distance then replaces the designer's 200, and Panel2MinSize is raised from the
		/// designer's 140 to 650.
		/// </summary>
		[Inject]
		public ContentContainer()
		{
			InitializeComponent();

			mainSplitContainer.SplitterDistance =
					DtModel.Instance.UserPreferences.MainFormSplitPositionV26;
			mainSplitContainer.Panel2MinSize = 650;

			ErrorLog.Default.WriteMessage("ContentContainer: loading aqua theme from resources");
			// The embedded theme resource is wrapped in a stream that is disposed as soon as
			// StyleManager.Load returns.
			using (MemoryStream stream = new MemoryStream(Resources.Aqua))
				StyleManager.Load(stream);

			ErrorLog.Default.WriteMessage("ContentContainer created");
		}

		System.Windows.Forms.Control IWndProcMessageRelay.AsControl { get { return this; } }

		/// <summary>
		/// These events start with empty handlers so they can be raised without a null check;
		/// ShowModal has none, which is why OnShowModal tests it first.
		/// </summary>
		public event EventHandler PumpEvents = (d, e) => { };
		public event MethodDelegate1<Message> OnWndProcMessage = d => { };
		public event EventHandler ShowModeless = (d, e) => { };
		public event ShowDialogHandler ShowModal;
		public event EventHandler CloseDialog = (d, e) => { };
		public event EventHandler WindowActivated = (d, e) => { };
		public event EventHandler HideDialog = (d, e) => { };
		public event EventHandler Restore = (d, e) => { };
		public event EventHandler<FormOwnershipEventArgs> RequestFormOwnership =
			delegate { };

		public event EventHandler<WindowShowEventArgs> WindowShow = delegate { };

		/// <summary>
		/// Created lazily on first read, but LoadContent replaces it with a new instance
		/// regardless.
		/// </summary>
		public ActivityView ActivityView
		{
			get
			{
				if (activityView == null)
				{
					activityView = new ActivityView();
				}

				return activityView;
			}
		}

		public void SaveSplitPosition()
		{
			IUserPreferencesModel userPreferencesModel =
				DtModel.Instance.UserPreferences;
			userPreferencesModel.MainFormSplitPositionV26 =
				mainSplitContainer.SplitterDistance;
			// Persists only when the preferences model reports a change.
			userPreferencesModel.SaveAndNotifyIfDirty();
		}

		

		/// <summary>
		/// Must be called before any startup step, since every step resolves its objects from
		/// container. The timer ticks on the UI thread; eight ticks run the eight steps and a ninth
		/// sets up load progress and stops it, so startup spans at least about 900 ms.
		/// </summary>
		public void LoadContent(LanviRo.Model.Interfaces.IContainer newContainer)
		{
			container = newContainer;

			activityView = new ActivityView();

			idleTimer = new System.Windows.Forms.Timer {Interval = 100};
			idleTimer.Tick += ApplicationLoad;
			idleTimer.Start();
		}



		/// <summary>
		/// Returns the top menu view of this content container. Can be added to window if
		/// necessary (when custom chrome is used for a window instead of the main window
		/// frame).
		/// </summary>
		public TopMenuView TopMenuView
		{
			get { return topMenuView; }
		}

		private void LoadMenu()
		{
			topMenuController = container.Get<TopMenuController>();
			topMenuController.Start(topMenuView);
		}

		/// <summary>
		/// Each tick finds the first step whose flag is false, marks it, runs it and returns.
		/// Order: menu, sidebar, library items, systray, devices, podcasts, UPnP, then statistics
		/// and update check.
		/// </summary>
		private void ApplicationLoad(object sender, EventArgs e)
		{
			if (!menuLoaded)
			{
				menuLoaded = true;
				LoadMenu();
				return;
			}

			if (!sidebarLoaded)
			{
				sidebarLoaded = true;
				LoadSideBar();
				return;
			}

			if (!libraryItemsLoaded)
			{
				libraryItemsLoaded = true;
				LoadSidebarLibraryItems();
				return;
			}

			if (!systrayIconLoaded)
			{
				systrayIconLoaded = true;
				LoadSystray();
				return;
			}

			if (!sideBarDevicesLoaded)
			{
				sideBarDevicesLoaded = true;
				LoadDeviceSideBar();
				return;
			}

			if (!podcastControllerLoaded)
			{
				podcastControllerLoaded = true;
				LoadPodcastController();
				return;
			}

			if (!upnpLoaded)
			{
				// Unlike the other steps, this controller is resolved from DTInject.Kernel rather
				// than from container.
				upnpController = DTInject.Kernel.Get<UPnPController>();
				upnpController.Start();
				upnpLoaded = true;
				return;
			}

			if (!lastItemsLoaded)
			{
				lastItemsLoaded = true;
				container.Get<StatisticsObserver>().Start();
				// The command is started and then executed once immediately, so the first update
				// check does not wait for the command's own schedule.
				container.Get<UpdateCheckCommand>().StartCommand();
				//check if there are updates, make it appear faster to the user
				container.Get<UpdateCheckCommand>().ExecuteNow();
				return;
			}

			// Reached only once every flag is set.
			SetupLibraryLoadProgress();
			idleTimer.Stop();
		}

		private void SetupLibraryLoadProgress()
		{
			IPersistentMediaLibraryModel persistentLib =
					DtModel.Instance.MediaLibrary;
			// Relies on the enum order: any state before Done means loading is still running.
			// If Done is already reached, nothing is subscribed and the indicator stays hidden.
			if (persistentLib.LoadingState < LoadingState.Done)
			{
				loadProgress.Visible = true;
				loadProgress.ShowProgress();
				persistentLib.LoadingStateChange += OnLoadingStateChange;
			}
		}

		/// <summary>
		/// Init needs no visible change; the four in-progress states update the text, Done hides
		/// the indicator, and any other value throws.
		/// </summary>
		private void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
		{
			switch (e.LoadingState)
			{
				case LoadingState.Init:
					break;

				case LoadingState.Loading:
				case LoadingState.LoadingDone:
				case LoadingState.ScanningLibraries:
				case LoadingState.ImportingFileSystem:
					SetProgressText(e);
					break;

				case LoadingState.Done:
					HideProgress();
					break;

				default:
					throw new ArgumentOutOfRangeException("e");
			}
		}

		/// <summary>
		/// When called from a non-UI thread, it posts itself to the UI thread with BeginInvoke and
		/// returns at once.
		/// </summary>
		private void HideProgress()
		{
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker) HideProgress);
				return;
			}
			loadProgress.HideProgress();
			loadProgress.Visible = false;
		}

		/// <summary>
		/// ScanningLibraries and ImportingFileSystem share one message; Init and Done map to empty
		/// text and are never shown by the handler.
		/// </summary>
		static readonly IDictionary<LoadingState, string> LoadingStateMap
				= new Dictionary<LoadingState, string>
						{
								{LoadingState.Init, string.Empty},
								{
										LoadingState.Loading,
										Resources.StartupProgressMessageLoading
										},
								{
										LoadingState.LoadingDone,
										Resources.StartupProgressMessageLoadingDone
										},
								{
										LoadingState.ScanningLibraries,
										Resources.StartupProgressMessageScanning
										},
								{
										LoadingState.ImportingFileSystem,
										Resources.StartupProgressMessageScanning
										},
								{LoadingState.Done, string.Empty}
						};

		/// <summary>
		/// With state text "S", Item "a.mp3" and Percent 42 the result is "S a.mp3 (42%)"; a
		/// negative Percent such as -1 drops the bracket, giving "S a.mp3".
		/// </summary>
		private void SetProgressText(LoadingStateEventArgs e)
		{
			string state = LoadingStateMap[e.LoadingState];
			string percentText;
			if (e.Percent >= 0)
				percentText = string.Format("{0} {1} ({2}%)", state, e.Item,
																		e.Percent);
			else
				percentText = string.Format("{0} {1}", state, e.Item);

			loadProgress.SetProgresText(percentText);
		}

		private void LoadSideBar()
		{
			// Layout is suspended while the sidebar is created, docked, started and added, so
			// Panel1 lays out once on resume.
			mainSplitContainer.Panel1.SuspendLayout();
			sideBarView = container.Get<Sidebar>();
			sideBarView.Dock = DockStyle.Fill;
			sidebarLanviRoController = new SidebarLanviRoController(sideBarView);
			sidebarLanviRoController.Start();
			
			mainSplitContainer.Panel1.Controls.Add(sideBarView);
			mainSplitContainer.Panel1.ResumeLayout();
		}

		private void LoadSystray()
		{
			systrayController = container.Get<SystrayController>();
			systrayController.Start();
		}

		/// <summary>
		/// Resolving and starting the library controller runs on a thread-pool thread, so it does
		/// not block the tick; the controller is registered with ControllerManager only after Start
		/// returns.
		/// </summary>
		private void LoadSidebarLibraryItems()
		{
			ThreadPool.QueueUserWorkItem(state =>
			                             	{
			                             		SidebarLibraryController
			                             			sidebarLibraryController =
			                             				container.
			                             					Get
			                             					<SidebarLibraryController>();
			                             		sidebarLibraryController.Start();
																				ControllerManager manager = container.Get<ControllerManager>();
																				manager.Add(sidebarLibraryController);
			                             	});
		}

		/// <summary>
		/// Not part of the timer sequence; the flag makes repeat calls do nothing. Here the
		/// controller is registered with the manager before it is started.
		/// </summary>
		public void LoadUserProfileSideBar()
		{
			if (!sideBarUserProfileLoaded)
			{
				SidebarUserProfileController SidebarUserProfileController =
					container.Get<SidebarUserProfileController>();
				ControllerManager manager = container.Get<ControllerManager>();
				manager.Add(SidebarUserProfileController);
				SidebarUserProfileController.Start();
				sideBarUserProfileLoaded = true;
			}
		}

		private void LoadDeviceSideBar()
		{
			// The setting is compared case-insensitively, so "true" and "TRUE" both enable
			// devices; a missing key yields null, and ToUpperInvariant then throws.
			if (ConfigurationManager.AppSettings["EnableSync"].ToUpperInvariant() ==
			    "TRUE")
			{
				SideBarDeviceController sideBarDeviceController =
					container.Get<SideBarDeviceController>();
				ControllerManager manager = container.Get<ControllerManager>();
				manager.Add(sideBarDeviceController);
				sideBarDeviceController.Start();
			}
		}

		private void LoadPodcastController()
		{
			ThreadPool.QueueUserWorkItem(delegate
				{
					// A null theme value counts as true, so podcasts are shown unless the theme
					// explicitly sets false; ActivityController is initialised either way.
					if (ThemeManager.Instance.GetBoolean("ShowPodcastFeature") ?? true)
					{
						container.Get<PodcastController>().Start();
					}

					container.Get<ActivityController>().Init();
				});
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = 
			SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			// Every message goes to OnWndProcMessage subscribers before default processing, except
			// at design time.
			if (!IsDesignMode())
				OnWndProcMessage(m);
			base.WndProc(ref m);
		}



		/// <summary>
		/// Method to show a view on the right side of the MainWindow
		/// </summary>
		/// <param name="view">View to show on the right side</param>
		public void ShowRightPaneView(System.Windows.Forms.UserControl view)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			// From a non-UI thread the update is posted asynchronously, so the method returns
			// before the view is visible.
			if (InvokeRequired)
			{
				MethodInvoker methodInvoker = delegate 
				{
				  view.Invalidate(true);
				  view.Visible = true;
				  view.Refresh();
				};

				BeginInvoke(methodInvoker);
				
				return;
			}

			view.Invalidate(true);
			view.Visible = true;
			view.Refresh();
		}

		/// <summary>
		/// Hides a right side view from the right side of MainWindow
		/// </summary>
		/// <param name="view">View to hide</param>
		public void HideRightPaneView(System.Windows.Forms.UserControl view)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			if (InvokeRequired)
			{
				// Posted asynchronously like ShowRightPaneView, so the view may still be visible
				// when this returns.
				MethodInvoker methodInvoker = delegate { view.Visible = false; };

				BeginInvoke(methodInvoker);

				return;
			}

			view.Visible = false;
		}



		public void AddRightPaneView(System.Windows.Forms.UserControl view)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			// Controls[0] of Panel2 is the LibraryItemsPane added by the designer; the call throws
			// if Panel2 has no children.
			mainSplitContainer.Panel2.Controls[0].Controls.Add(view);
		}

		public delegate void AddFullPaneViewDelegate(System.Windows.Forms.UserControl view);

		/// <summary>Show a view that occupies the whole window and is
		/// anchored within the container.
		/// </summary>
		/// <param name="view">The Control to add.</param>
		public void AddFullPaneView(System.Windows.Forms.UserControl view)
		{
			if (InvokeRequired)
			{

				BeginInvoke(new AddFullPaneViewDelegate(AddFullPaneView), new object[]{ view });

				return;
			}

			// The view covers the area below the top strip, is anchored on all sides so it resizes
			// with the control, and starts hidden.
			view.Size = new Size(Width, mainSplitContainer.Height);
			view.Top = extendedPanel1.Height;
			view.Left = 0;
			view.Anchor = AnchorStyles.Top
						  | AnchorStyles.Bottom
						  | AnchorStyles.Left
						  | AnchorStyles.Right;
			view.Visible = false;
			view.Margin = new Padding(0);
			Controls.Add(view);
			// Child index 0 is the front of the z-order, so once shown the view covers the split
			// container.
			Controls.SetChildIndex(view, 0);
		}

		public void SetCursor(Cursor cursor)
		{
			Cursor = cursor;
		}

		/// <summary>
		/// Shows a dialog that can be used in parallel with the main window.
		/// </summary>
		/// <param name="dialog">Dlog to show.</param>
		public void OnShowModeless(DTDialogBase dialog)
		{
			// The dialog is passed as the sender; the host handler decides how to display it.
			ShowModeless(dialog, EventArgs.Empty);
		}

		/// <summary>
		/// Shows a dialog that must be completed/canceled before any other
		/// interaction can be performed with the main window.
		/// </summary>
		/// <param name="dialog">Dialog to show.</param>
		public DialogResult OnShowModal(DTDialogBase dialog)
		{
			// Without a ShowModal handler nothing is shown and Abort is returned.
			return ShowModal != null ? ShowModal(dialog, EventArgs.Empty) :
				DialogResult.Abort;
		}

		/// <summary>
		/// Close a modal or modeless dialog.
		/// </summary>
		/// <param name="dialog">Dlog to close.</param>
		public void OnCloseDialog(DTDialogBase dialog)
		{
			CloseDialog(dialog, EventArgs.Empty);
		}

		/// <summary>
		/// Hide a previously shown modal or modeless dialog
		/// </summary>
		/// <param name="dialog">Dialog to hide.</param>
		public void OnHideDialog(DTDialogBase dialog)
		{
			HideDialog(dialog, EventArgs.Empty);
		}

		/// <summary>
		/// Fires the WindowActivated event.
		/// </summary>
		public void FireWindowActivated()
		{
			WindowActivated(this, EventArgs.Empty);
		}

		public void RestoreWindow()
		{
			Restore(this, EventArgs.Empty);
		}

		public void OwnForm(System.Windows.Forms.Form childForm)
		{
			RequestFormOwnership(this, new FormOwnershipEventArgs(childForm));
		}

		/// <summary>
		/// Show and Hide hide the base Control methods: they do not change Visible, but ask the
		/// host through WindowShow with true or false.
		/// </summary>
		public void Show()
		{
			WindowShow(this, new WindowShowEventArgs(true));
		}

		public void Hide()
		{
			WindowShow(this, new WindowShowEventArgs(false));
		}
		
		/// <summary>
		/// These geometry values are plain storage filled in by the host; ViewRect simply combines
		/// WindowLocation and WindowSize.
		/// </summary>
		public int CaptionHeight { get; set; }

		public Size WindowSize { get; set; }

		public Point WindowLocation { get; set; }

		public Rectangle ViewRect { get { return new Rectangle(WindowLocation, WindowSize); } }

		/// <summary>
		/// This settable property hides Control.Handle, so code in this class that reads Handle
		/// gets the value set here, not the control's own window handle.
		/// </summary>
		public IntPtr Handle { get; set; }

		/// <summary>
		/// Pumps windows messages.
		/// </summary>
		public void DoEvents()
		{
			PumpEvents(this, EventArgs.Empty);
		}

		private bool IsDesignMode()
		{
			// True when hosted by a designer or when the license manager reports design-time
			// usage.
			bool designMode = GetService(typeof(IDesignerHost)) != null ||
												LicenseManager.UsageMode ==
												LicenseUsageMode.Designtime;
			return designMode;
		}

		/// <summary>
		/// Win32 keyboard message identifiers as defined by user32.
		/// </summary>
		const int WM_KEYDOWN = 0x100;
		const int WM_KEYUP = 0x101;
		const int WM_CHAR = 0x102;
		const int WM_SYSCHAR = 0x106;
		const int WM_SYSKEYDOWN = 0x104;
		const int WM_SYSKEYUP = 0x105;
		const int WM_IME_CHAR = 0x286;
		
		/// <summary>
		/// Character messages always pass through; only key down/up messages are offered to
		/// KeyboardKeyDown/KeyboardKeyUp, and only when the focused control does not take text
		/// input.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			// If the focused control handles input itself, let it do the inputting.
			if (!FocusedControlHandlesInput() && m.Msg != WM_CHAR &&
					m.Msg != WM_SYSCHAR && m.Msg != WM_IME_CHAR)
			{
				bool handled = false;
				// For now we do not keep state (keydown is received immediately
				// preceding keyup) whereby we know which keys are already down as for
				// byte 2 bit 31 in KeyDown events. As a result KeyEventArgs.Alt is
				// always false for keydown events.
				KeyEventArgs ke = new KeyEventArgs((Keys) (int) m.WParam | ModifierKeys);
				
				if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
				{
					handled = KeyboardKeyDown(CommonControlsFunctions.TranslateKeyboardEvent(ke));
				}
				else if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
				{
					handled = KeyboardKeyUp(CommonControlsFunctions.TranslateKeyboardEvent(ke));
				}

				if (handled)
				{
					// If we don't remove pending WM_CHAR, WM_SYSCHAR, and WM_IME_CHAR
					// messages here, the first displayable character the target
					// control receives will be erroneously set to undefined.
					RemovePendingMessages(WM_CHAR, WM_CHAR);
					RemovePendingMessages(WM_SYSCHAR, WM_SYSCHAR);
					RemovePendingMessages(WM_IME_CHAR, WM_IME_CHAR);
				}

				// We must do this as the last operation in the function to facilitate
				// the keyboard messages showing up for the embedded control, if there
				// is one.
				if (handled)
					return true;
			}

			return base.ProcessKeyPreview(ref m);
		}

		/// <summary>
		/// With no subscriber the default returns false, so the key is not handled; with several
		/// subscribers the raised value is the last handler's result.
		/// </summary>
		public event KeyDownHandler KeyboardKeyDown = d => false;
		public event KeyDownHandler KeyboardKeyUp = d => false;
		

		/// <summary>
		/// Text boxes, Infragistics embeddable editors, tree label editing nodes and buttons keep
		/// their own keystrokes; the tree node is matched by type name.
		/// </summary>
		private bool FocusedControlHandlesInput()
		{
			Control focusedControl = FindFocusedControl(this);

			return (focusedControl != null) &&
						 (focusedControl is Infragistics.Win.EmbeddableTextBox ||
							focusedControl is Infragistics.Win.EmbeddableTextBoxWithUIPermissions ||
							focusedControl.GetType().FullName ==
							"Infragistics.Win.UltraWinTree.LabelEditNode" ||
							focusedControl is TextBox ||
							focusedControl is ButtonBase);
		}

		/// <summary>
		/// PeekMessage with remove set to 1 takes each matching message off the queue, so the loop
		/// discards them until none are left in the range; nothing happens once the control is
		/// disposed.
		/// </summary>
		private void RemovePendingMessages(int msgMin, int msgMax)
		{
			if (!IsDisposed)
			{
				MSG msg = new MSG();
				IntPtr hwnd = Handle;

				while (PeekMessage(ref msg, new HandleRef(this, hwnd), msgMin, msgMax,
				                   1))
				{
				}
			}
		}

		/// <summary>
		/// Sequential layout so the struct matches the Win32 MSG structure that PeekMessage fills.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct MSG
		{
			public IntPtr hwnd;
			public int message;
			public IntPtr wParam;
			public IntPtr lParam;
			public int time;
			public int pt_x;
			public int pt_y;
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern bool PeekMessage([In, Out] ref MSG msg, HandleRef hwnd,
																					 int msgMin, int msgMax, int remove);

		/// <summary>
		/// Follows ActiveControl down through nested containers and returns the deepest
		/// non-container; a container whose ActiveControl is null makes the result null.
		/// </summary>
		private static Control FindFocusedControl(Control control)
		{
			ContainerControl container = control as ContainerControl;
			return (container != null)
									? FindFocusedControl(container.ActiveControl)
									: control;
		}
	}
}
