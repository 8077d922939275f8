/*
 * Shows an icon in the notification area through Shell_NotifyIcon, with a hidden HwndSource window
 * as the target of the shell's callback messages. Each shell call gets a fresh NOTIFYICONDATA from
 * CreateData, filled with the current tooltip, the icon handle and the window handle plus IconId
 * that name the icon to the shell. WndProc turns callbacks into press and release steps. OnPress
 * stores in pressHandled whether MouseDown took the press, and OnRelease consumes that flag to
 * decide on MouseClick and the context menu. Visible adds or deletes the icon, and Dispose hides
 * it before destroying the window whose handle the delete needs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Standard;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// The program's icon in the taskbar notification area, with its tooltip, balloons and context menu.
    /// A press is reported as MouseDown; when no MouseDown handler marks it handled, its release is reported
    /// as MouseClick, and a right click that no MouseClick handler marks handled opens ContextMenu.
    /// </summary>
    public class NotifyIconEx : IDisposable
    {
        /// <summary>
        /// Paired with the message window's handle, this id names the icon in every shell call,
        /// GetBounds included.
        /// </summary>
        private const int IconId = 1;
        /// <summary>
        /// The shell sends this message to the hidden window, with the notification code in the low
        /// word of lParam.
        /// </summary>
        private const int CallbackMessage = NativeMethods.WM_APP + 1;
        /// <summary>
        /// Balloon display time in milliseconds.
        /// </summary>
        private const int BalloonTimeout = 10000;

        // Sent to every top-level window when the taskbar is created anew (Explorer restarted): the icon is
        // added again.
        private static readonly int TaskbarCreatedMessage = NativeMethods.RegisterWindowMessage("TaskbarCreated");

        private readonly HwndSource messageWindow;
        private readonly System.Drawing.Icon trayIcon;
        private string text = string.Empty;
        private bool visible;
        /// <summary>
        /// Set by OnPress and cleared by the next OnRelease, so a handled press swallows its own
        /// release.
        /// </summary>
        private bool pressHandled;
        /// <summary>
        /// Screen position in device pixels, refreshed on every move and press over the icon;
        /// GetBounds falls back to it.
        /// </summary>
        private NativeMethods.POINT lastMousePosition;
        private bool disposed;

        public event NotifyIconMouseEventHandler MouseDown;
        public event NotifyIconMouseEventHandler MouseClick;
        public event EventHandler MouseDoubleClick = delegate { };
        public event EventHandler BalloonClick = delegate { };
        public event EventHandler BalloonShown = delegate { };

        /// <param name="iconUri">A pack URI of an .ico resource.</param>
        public NotifyIconEx(Uri iconUri)
        {
            var resource = Application.GetResourceStream(iconUri);
            using (var stream = resource.Stream)
            {
                // The resource stream is disposed right after; the icon is built at the system
                // small-icon size.
                trayIcon = new System.Drawing.Icon(stream, System.Windows.Forms.SystemInformation.SmallIconSize);
            }
            // A hidden window that receives the icon's mouse and balloon notifications.
            var parameters = new HwndSourceParameters("NotifyIconEx")
            {
                WindowStyle = 0,
                Width = 0,
                Height = 0
            };
            // Zero style and zero size give a window that is never seen and exists only to receive
            // messages.
            messageWindow = new HwndSource(parameters);
            messageWindow.AddHook(WndProc);
        }

        public ContextMenu ContextMenu { get; set; }

        /// <summary>
        /// The tooltip; the shell shows at most 127 characters of it.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                // Null is stored as empty, so CreateData and Truncate always get a string.
                text = value ?? string.Empty;
                // While hidden only the field changes; AddIcon sends the tooltip when the icon is
                // shown.
                if (visible)
                {
                    var data = CreateData(NativeMethods.NIF_TIP);
                    NativeMethods.Shell_NotifyIcon(NativeMethods.NIM_MODIFY, ref data);
                }
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                // Setting the same value does nothing, so the shell never gets a second add or
                // delete.
                if (visible == value)
                {
                    return;
                }
                visible = value;
                if (visible)
                {
                    AddIcon();
                }
                else
                {
                    // A delete needs only the window handle and IconId, so no NIF flags are set.
                    var data = CreateData(0);
                    NativeMethods.Shell_NotifyIcon(NativeMethods.NIM_DELETE, ref data);
                }
            }
        }

        public void ShowBalloonTip(string title, string message)
        {
            ShowBalloon(title, message, NativeMethods.NIIF_INFO);
        }

        public void ShowBalloonError(string title, string message)
        {
            ShowBalloon(title, message, NativeMethods.NIIF_ERROR);
        }

        /// <summary>
        /// The icon's bounds on screen in logical units. A shell that cannot tell (before Windows 7) gives a
        /// small-icon square around the last mouse position over the icon.
        /// </summary>
        public Rect GetBounds()
        {
            var identifier = new NativeMethods.NOTIFYICONIDENTIFIER();
            identifier.cbSize = Marshal.SizeOf(typeof(NativeMethods.NOTIFYICONIDENTIFIER));
            identifier.hWnd = messageWindow.Handle;
            identifier.uID = IconId;
            try
            {
                NativeMethods.RECT rect;
                // A zero result means success; the shell's rectangle is in device pixels and is
                // converted to logical units.
                if (NativeMethods.Shell_NotifyIconGetRect(ref identifier, out rect) == 0)
                {
                    return DpiHelper.DeviceRectToLogical(new Rect(new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Bottom)));
                }
            }
            catch (EntryPointNotFoundException)
            {
            }
            // For example, a mouse at logical (1000, 700) with a 16 by 16 small icon gives
            // Rect(992, 692, 16, 16).
            Point center = DpiHelper.DevicePixelsToLogical(new Point(lastMousePosition.X, lastMousePosition.Y));
            double width = SystemParameters.SmallIconWidth;
            double height = SystemParameters.SmallIconHeight;
            return new Rect(center.X - width / 2, center.Y - height / 2, width, height);
        }

        /// <summary>
        /// The icon's place relative to the taskbar: an icon outside the taskbar's bounds is in the overflow
        /// flyout.
        /// </summary>
        public NotifyIconLayout GetLayout(TaskBarLayout taskBar)
        {
            Rect bounds = GetBounds();
            // The layout is marked in the fly-out when the icon's bounds do not overlap the
            // taskbar's bounds at all.
            return new NotifyIconLayout(bounds, !taskBar.Bounds.IntersectsWith(bounds));
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            // Set first so a second Dispose returns at once. Visible goes false before the window
            // is disposed because the delete call uses its handle.
            disposed = true;
            Visible = false;
            messageWindow.RemoveHook(WndProc);
            messageWindow.Dispose();
            trayIcon.Dispose();
        }

        private void AddIcon()
        {
            // NIF_MESSAGE makes the shell send CallbackMessage to the hidden window; without it no
            // mouse or balloon events arrive.
            var data = CreateData(NativeMethods.NIF_MESSAGE | NativeMethods.NIF_ICON | NativeMethods.NIF_TIP);
            NativeMethods.Shell_NotifyIcon(NativeMethods.NIM_ADD, ref data);
        }

        private void ShowBalloon(string title, string message, int iconFlags)
        {
            // Only NIF_INFO is set, so the tooltip and icon that CreateData also fills are left
            // unchanged by this modify.
            var data = CreateData(NativeMethods.NIF_INFO);
            data.szInfoTitle = Truncate(title, 63);
            data.szInfo = Truncate(message, 255);
            data.dwInfoFlags = iconFlags;
            data.uTimeoutOrVersion = BalloonTimeout;
            NativeMethods.Shell_NotifyIcon(NativeMethods.NIM_MODIFY, ref data);
        }

        private NativeMethods.NOTIFYICONDATA CreateData(int flags)
        {
            var data = new NativeMethods.NOTIFYICONDATA();
            data.cbSize = Marshal.SizeOf(typeof(NativeMethods.NOTIFYICONDATA));
            data.hWnd = messageWindow.Handle;
            data.uID = IconId;
            data.uFlags = flags;
            data.uCallbackMessage = CallbackMessage;
            data.hIcon = trayIcon.Handle;
            // The tooltip is cut to 127 characters on every call, whatever the flags.
            data.szTip = Truncate(text, 127);
            data.szInfo = string.Empty;
            data.szInfoTitle = string.Empty;
            return data;
        }

        private static string Truncate(string value, int length)
        {
            value = value ?? string.Empty;
            // For example, Truncate("abcdef", 4) gives "abcd" and Truncate(null, 4) gives "".
            return value.Length > length ? value.Substring(0, length) : value;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // After an Explorer restart the icon is added again only if it was visible; handled
            // stays false for this message.
            if (msg == TaskbarCreatedMessage && visible)
            {
                AddIcon();
            }
            else if (msg == CallbackMessage)
            {
                // Only callback messages are marked handled; every other message passes on to
                // default processing.
                handled = true;
                // The low 16 bits hold the event code, so anything in the higher bits is masked
                // off before the switch.
                switch (lParam.ToInt32() & 0xFFFF)
                {
                    case NativeMethods.WM_MOUSEMOVE:
                        // A move only records the position; no event is raised.
                        NativeMethods.GetCursorPos(out lastMousePosition);
                        break;
                    case NativeMethods.WM_LBUTTONDOWN:
                        OnPress(MouseButton.Left);
                        break;
                    case NativeMethods.WM_RBUTTONDOWN:
                        OnPress(MouseButton.Right);
                        break;
                    case NativeMethods.WM_LBUTTONUP:
                        OnRelease(MouseButton.Left);
                        break;
                    case NativeMethods.WM_RBUTTONUP:
                        OnRelease(MouseButton.Right);
                        break;
                    case NativeMethods.WM_LBUTTONDBLCLK:
                        // The release that follows belongs to the double click, not to a new click.
                        pressHandled = true;
                        MouseDoubleClick(this, EventArgs.Empty);
                        break;
                    case NativeMethods.NIN_BALLOONSHOW:
                        BalloonShown(this, EventArgs.Empty);
                        break;
                    case NativeMethods.NIN_BALLOONUSERCLICK:
                        BalloonClick(this, EventArgs.Empty);
                        break;
                }
            }
            return IntPtr.Zero;
        }

        private void OnPress(MouseButton button)
        {
            NativeMethods.GetCursorPos(out lastMousePosition);
            var handler = MouseDown;
            // With several subscribers the delegate returns the last handler's result, so that
            // handler alone decides whether the press is handled.
            pressHandled = handler != null && handler(this, new NotifyIconMouseEventArgs(button));
        }

        private void OnRelease(MouseButton button)
        {
            // This also swallows the release that follows a double click, since the double-click
            // case sets the flag.
            if (pressHandled)
            {
                pressHandled = false;
                return;
            }
            var handler = MouseClick;
            bool clickHandled = handler != null && handler(this, new NotifyIconMouseEventArgs(button));
            // Only an unhandled right click opens the menu; an unhandled left click ends here.
            if (!clickHandled && button == MouseButton.Right)
            {
                ShowContextMenu();
            }
        }

        private void ShowContextMenu()
        {
            // Without an assigned menu a right click does nothing.
            if (ContextMenu == null)
            {
                return;
            }
            // MousePoint opens the menu at the cursor, which is over the icon.
            ContextMenu.Placement = PlacementMode.MousePoint;
            ContextMenu.IsOpen = true;
            // The menu's popup window takes the foreground, so a click anywhere else closes the menu.
            var source = PresentationSource.FromVisual(ContextMenu) as HwndSource;
            // The foreground call is made only when the opened menu has a window handle.
            if (source != null)
            {
                NativeMethods.SetForegroundWindow(source.Handle);
            }
        }
    }
}
