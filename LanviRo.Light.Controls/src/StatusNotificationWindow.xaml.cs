using System;
using System.Windows;
using System.Windows.Interop;
using Standard;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// The popup over the tray icon. It is shown once and then kept off screen while "hidden", so its native
    /// window lives on to receive the "showtray" request of a second copy of the program, and its size is
    /// known before it is placed.
    /// </summary>
    public partial class StatusNotificationWindow : Window
    {
        private const double OffScreenPosition = -32000;
        private const string ShowTrayRequest = "showtray";

        private bool isOffScreen;

        /// <summary>
        /// Raised when another process asks, through SendDataToWindow, for the popup to show.
        /// </summary>
        public event EventHandler RequestShow = delegate { };

        public StatusNotificationWindow()
        {
            InitializeComponent();
            MoveOffScreen();
        }

        public bool IsOffScreen
        {
            get { return isOffScreen; }
        }

        /// <summary>
        /// Places the popup at the location, kept inside the work area by the border, and brings it up.
        /// </summary>
        public void Show(Point location, Thickness border)
        {
            Rect workArea = SystemParameters.WorkArea;
            double right = workArea.Right - border.Right - ActualWidth;
            double bottom = workArea.Bottom - border.Bottom - ActualHeight;
            Left = Math.Max(workArea.Left + border.Left, Math.Min(location.X, right));
            Top = Math.Max(workArea.Top + border.Top, Math.Min(location.Y, bottom));
            SetOffScreen(false);
            Show();
            Activate();
        }

        /// <summary>
        /// Moves the popup off screen; the window itself stays open.
        /// </summary>
        public new void Hide()
        {
            MoveOffScreen();
        }

        /// <summary>
        /// Hands the native window handle to the store, so a second copy of the program can find this window.
        /// </summary>
        public void StoreWindowHandle(Action<int> store)
        {
            store(new WindowInteropHelper(this).Handle.ToInt32());
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        private void MoveOffScreen()
        {
            Left = OffScreenPosition;
            Top = OffScreenPosition;
            SetOffScreen(true);
        }

        private void SetOffScreen(bool offScreen)
        {
            isOffScreen = offScreen;
            WindowBase.SetIsWindowVisible(this, !offScreen);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WindowUtilities.WM_COPYDATA && WindowUtilities.GetDataFromMessage(lParam) == ShowTrayRequest)
            {
                handled = true;
                RequestShow(this, EventArgs.Empty);
                // WM_COPYDATA answers TRUE when the data was taken.
                return new IntPtr(1);
            }
            return IntPtr.Zero;
        }
    }
}
