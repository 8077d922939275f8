/*
 * Internal system tray contract whose context menu items are added, removed and looked up by
 * SystrayItem key. Clicks, double clicks and menu item clicks arrive as events, and notifications
 * carry a key and a timeout.
 */
using System;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Classes;

namespace LanviRo.Desktop.Interfaces
{
	interface ISystrayView
	{
		event EventHandler<NotifyContextMenuEventArgs> Clicked;

		event EventHandler<NotifyContextMenuEventArgs> DoubleClicked;

		event EventHandler<NotifyContextMenuEventArgs> ContextItemClicked;

		void Show();

		void Close();

		void AddContextMenuIem(SystrayItem key, string value);

		void RemoveContextMenuIem(SystrayItem key);

		MenuItem GetContextMenuItem(SystrayItem key);
		
		void ShowContextMenu();
		
		void ShowNotification(string message, SystrayItem key, int timeout);
	}
}
