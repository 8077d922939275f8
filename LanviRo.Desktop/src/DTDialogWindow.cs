/*
 * Hosts a DTDialogBase control in an ExtendedWindowsFormsHost inside the window's grid. The
 * constructor copies size, title, taskbar and resize settings from the dialog and wires its accept
 * and cancel buttons and the Escape and Return keys to close the window. Closing runs through
 * Dialog.OnClosing; a cancelled close, or NeverClose, hides the window instead. Activation and
 * closed events are forwarded to the dialog.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Views;
using Solbenex.Components.Common;

namespace LanviRo.Desktop
{
	public partial class DTDialogWindow : Window
	{
		private readonly WindowInteropHelper interopHelper;
		private SaveWindowState windowState;
		/// <summary>
		/// Set in OnClosing once a close is not cancelled; the button handlers check it so a click
		/// arriving after that does not call Close again.
		/// </summary>
		private bool isClosing;

		public DTDialogBase Dialog { get; private set; }

		public bool NeverClose { get; set; }
		internal bool IsModal { get; set; }

		public DTDialogWindow()
		{
			InitializeComponent();

			interopHelper = new WindowInteropHelper(this);
		}

		public DTDialogWindow(DTDialogBase child)
			: this()
		{
			Dialog = child;

			// EnsureHandle creates the native handle before the window is shown, so the dialog has
			// a handle wrapper from construction on.
			Dialog.Window = new WindowWrapper(interopHelper.EnsureHandle());

			WindowStartupLocation = Dialog.IsOwned ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

			// AllowResize takes priority over CanMinimize: with both true the window gets grip
			// resizing.
			if (Dialog.AllowResize)
			{
				ResizeMode = ResizeMode.CanResizeWithGrip;
			}
			else if (Dialog.CanMinimize)
			{
				ResizeMode = ResizeMode.CanMinimize;
			}
			else
			{
				ResizeMode = ResizeMode.NoResize;
			}

			Width = Dialog.Width;
			Height = Dialog.WindowHeight;

			Title = Dialog.Title;
			ShowInTaskbar = Dialog.ShowInTaskbar;

			// The caption height is added so the dialog's minimum height applies to the client
			// area; the width is used as is.
			MinHeight = Dialog.MinimumSize.Height + SystemParameters.CaptionHeight;
			MinWidth = Dialog.MinimumSize.Width;

			if (Dialog.AcceptButton != null)
			{
				Dialog.AcceptButton.Click += AcceptButton_Click;
			}

			if (Dialog.CancelButton != null)
			{
				Dialog.CancelButton.Click += CancelButton_Click;
			}

			KeyDown += DTDialogWindow_KeyDown;

			var host = new ExtendedWindowsFormsHost();

			host.Child = Dialog;
			grid.Children.Add(host);

			host.Margin = new Thickness(0);
			host.FontFamily = new FontFamily("Microsoft Sans Serif");
			host.FontSize = 11;

			if (Dialog.SaveState)
			{
				windowState = new SaveWindowState(Dialog.WindowName, this);
			}

			host.Loaded += OnWFHostLoaded;
		}

		private void OnWFHostLoaded(object sender, RoutedEventArgs e)
		{
			((IKeyboardInputSink)sender).TabInto(new TraversalRequest(FocusNavigationDirection.First));
			Dialog.SetFocusPostLoad();
		}

		private void DTDialogWindow_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape acts only when the dialog has a cancel button, Return only when it has an
			// accept button; DialogResult is set only when modal, as WPF throws if it is set on a
			// window not shown with ShowDialog.
			if (e.Key == Key.Escape && Dialog.CancelButton != null)
			{
				if (IsModal)
				{
					DialogResult = false;
				}
				Close();
			}
			else if (e.Key == Key.Return && Dialog.AcceptButton != null)
			{
				if (IsModal)
				{
					DialogResult = true;
				}
				Close();
			}
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			if (!isClosing)
			{
				if (IsModal)
				{
					DialogResult = false;
				}
				
				Close();
			}
		}

		private void AcceptButton_Click(object sender, EventArgs e)
		{
			if (!isClosing)
			{
				if (IsModal)
				{
					DialogResult = true;
				}
				Close();
			}
		}

		public void RestoreWindow()
		{
			if (WindowState == WindowState.Minimized)
			{
				SafeNativeMethods.RestoreWindow(interopHelper.Handle); // To make sure it gets focus, too
			}

			if (!IsActive)
			{
				Activate();
			}
		}

		/// <summary>
		/// Reads only the Visibility property, unlike the UIElement.IsVisible it hides.
		/// </summary>
		public bool IsVisible
		{
			get { return Visibility == Visibility.Visible; }
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// A null DialogResult, as on a non-modal close, is passed on as false.
			Dialog.OnClosing(e, DialogResult.GetValueOrDefault(false));
			if (NeverClose)
			{
				e.Cancel = true;
			}

			// A cancelled close keeps the window alive but hidden, so it can be shown again.
			if (e.Cancel)
			{
				Hide();
			}

			isClosing = !e.Cancel;

			base.OnClosing(e);
		}

		protected override void OnActivated(EventArgs e)
		{
			Dialog.OnActivated();

			base.OnActivated(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			Dialog.OnClosed();

			base.OnClosed(e);
		}
    }
}
