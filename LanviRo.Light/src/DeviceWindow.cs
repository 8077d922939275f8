/*
 * Keeps the attached IsTopMost flag in step with whether the window is active, visible and not
 * minimized. It re-checks the flag on activation and state changes and clears it on deactivation.
 * Updates are queued on the dispatcher at Loaded priority. On first show and on activation,
 * DoEvents pumps queued work so layout runs before extents are used.
 */
using System;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using LanviRo.Light.Controls;
using Standard;

namespace LanviRo.Light
{
    public partial class DeviceWindow : WindowBase
		{
				#region IsTopMost

				/// <summary>
				/// Attached flag owned by Window with a default of false; only UpdateIsTopMost and
				/// OnDeactivated write it here.
				/// </summary>
				public static readonly DependencyProperty IsTopMostProperty =
				 DependencyProperty.RegisterAttached("IsTopMost", typeof(bool), typeof(Window), new PropertyMetadata(false));

				public static void SetIsTopMost(Window target, bool value)
				{
				 target.SetValue(IsTopMostProperty, value);
				}

				public static bool GetIsTopMost(Window target)
				{
				 return (bool)target.GetValue(IsTopMostProperty);
				}

				#endregion IsTopMost

        bool isFirstShow = true;

        public DeviceWindow()
        {
            InitializeComponent();
            currentSizingMode = SizeToContent;

            // Use this instead of getting rid of minimizing window since that
            // may cause Meta-Tab to bring back a window without proper alignment
            // We want to avoid having all windows offscreen
            IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            InvalidateVisual();
            DoEvents();
            UpdateIsTopMost();
        }

        protected override void OnDeactivated(EventArgs e)
        {
            // Cleared at once rather than through the queued UpdateIsTopMost, so the flag is false
            // as soon as focus leaves.
            SetIsTopMost(this, false);

            base.OnDeactivated(e);
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            UpdateIsTopMost();
        }

        // Remove the maximize box
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The native handle exists only once the source is initialized, so the button is
            // removed here and not in the constructor.
            var hwnd = new WindowInteropHelper(this).Handle;
            WindowUtilities.RemoveMaximizeButton(hwnd);
            base.OnSourceInitialized(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var command = GetDropCommand(this);
            if (command != null)
            {
                command.Execute(e);
            }
        }

        private void UpdateIsTopMost()
        {
            // Queued so the three values are read after the current change settles; all must hold,
            // e.g. active and visible but minimized gives false.
            Dispatcher.BeginInvoke(new Action(() => SetIsTopMost(this, WindowState != WindowState.Minimized && IsActive && IsVisible)),
                                   DispatcherPriority.Loaded, null);
        }

        private void OnIsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // isFirstShow limits the forced layout to the first time the window becomes visible.
            if (isFirstShow && IsVisible)
            {
                // Force sizing of the plugin view now so the window can calculate
                // the extents properly
                InvalidateVisual();
                DoEvents();
                isFirstShow = false;
            }

            Dispatcher.BeginInvoke(new Action(() => SetIsWindowVisible(this, IsVisible)), DispatcherPriority.Loaded, null);
        }

        // Process Window messages
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        void DoEvents()
        {
            var frame = new DispatcherFrame();
            // Background ranks below render and input, so ExitFrame runs only after that pending
            // work; PushFrame blocks until it sets Continue to false.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }
    }
}
