using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The tray icon with its context menu and balloon notifications. Clicks on the icon, double
    /// clicks and menu choices are passed on as events; the menu items are keyed by SystrayItem.
    /// </summary>
    internal class SystrayView : DisposableBase, ISystrayView
    {
        private readonly NotifyIcon notifyIcon;
        private readonly ContextMenu contextMenu;
        private readonly IDictionary<SystrayItem, MenuItem> menuItems = new Dictionary<SystrayItem, MenuItem>();
        /// <summary>
        /// A window that is never shown: it owns the menu when the menu is opened from code and
        /// carries calls from other threads to the thread that made the icon.
        /// </summary>
        private readonly Control menuOwner;
        private readonly Icon icon;
        /// <summary>
        /// The item the last balloon was about; a click on the balloon is reported with it.
        /// </summary>
        private SystrayItem notificationKey;

        public event EventHandler<NotifyContextMenuEventArgs> Clicked = delegate { };
        public event EventHandler<NotifyContextMenuEventArgs> DoubleClicked = delegate { };
        public event EventHandler<NotifyContextMenuEventArgs> ContextItemClicked = delegate { };

        public SystrayView()
        {
            menuOwner = new Control();
            menuOwner.CreateControl();

            contextMenu = new ContextMenu();
            icon = Icon.FromHandle(Resources.lanviRo_48x48.GetHicon());

            notifyIcon = new NotifyIcon
                {
                    Icon = icon,
                    Text = Resources.lanviRoCaption,
                    ContextMenu = contextMenu
                };
            notifyIcon.MouseClick += OnNotifyIconMouseClick;
            notifyIcon.MouseDoubleClick += OnNotifyIconMouseDoubleClick;
            notifyIcon.BalloonTipClicked += OnBalloonTipClicked;
        }

        #region ISystrayView Members

        public void Show()
        {
            OnIconThread(() => notifyIcon.Visible = true);
        }

        public void Close()
        {
            OnIconThread(() => notifyIcon.Visible = false);
        }

        /// <summary>
        /// Each new item goes to the top of the menu, so the item added last is read first. A key
        /// added again replaces its item's text.
        /// </summary>
        public void AddContextMenuIem(SystrayItem key, string value)
        {
            MenuItem item;
            if (menuItems.TryGetValue(key, out item))
            {
                item.Text = value;
                return;
            }
            item = new MenuItem(value);
            item.Click += (sender, e) => ContextItemClicked(this, new NotifyContextMenuEventArgs(MouseButtons.Left, key));
            menuItems[key] = item;
            contextMenu.MenuItems.Add(0, item);
        }

        public void RemoveContextMenuIem(SystrayItem key)
        {
            MenuItem item;
            if (menuItems.TryGetValue(key, out item))
            {
                menuItems.Remove(key);
                contextMenu.MenuItems.Remove(item);
                item.Dispose();
            }
        }

        /// <summary>
        /// Null when no item has that key.
        /// </summary>
        public MenuItem GetContextMenuItem(SystrayItem key)
        {
            MenuItem item;
            return menuItems.TryGetValue(key, out item) ? item : null;
        }

        /// <summary>
        /// Opens the menu where the mouse is, as a right click on the icon does.
        /// </summary>
        public void ShowContextMenu()
        {
            OnIconThread(() => contextMenu.Show(menuOwner, menuOwner.PointToClient(Cursor.Position)));
        }

        /// <summary>
        /// Shows a balloon over the icon for timeout milliseconds.
        /// </summary>
        public void ShowNotification(string message, SystrayItem key, int timeout)
        {
            OnIconThread(() =>
                {
                    notificationKey = key;
                    notifyIcon.BalloonTipTitle = Resources.lanviRoCaption;
                    notifyIcon.BalloonTipText = message;
                    notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                    notifyIcon.ShowBalloonTip(timeout);
                });
        }

        #endregion

        private void OnNotifyIconMouseClick(object sender, MouseEventArgs e)
        {
            Clicked(this, new NotifyContextMenuEventArgs(e.Button, SystrayItem.OpenlanviRo));
        }

        private void OnNotifyIconMouseDoubleClick(object sender, MouseEventArgs e)
        {
            DoubleClicked(this, new NotifyContextMenuEventArgs(e.Button, SystrayItem.OpenlanviRo));
        }

        private void OnBalloonTipClicked(object sender, EventArgs e)
        {
            ContextItemClicked(this, new NotifyContextMenuEventArgs(MouseButtons.Left, notificationKey));
        }

        private void OnIconThread(MethodInvoker method)
        {
            if (menuOwner.InvokeRequired)
            {
                menuOwner.BeginInvoke(method);
            }
            else
            {
                method();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                contextMenu.Dispose();
                icon.Dispose();
                menuOwner.Dispose();
            }
        }
    }
}
