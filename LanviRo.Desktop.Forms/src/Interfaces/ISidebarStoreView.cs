/*
 * Sidebar store entry that raises StoreSelected and a cancellable StoreDeselecting event.
 */
using System;
using System.ComponentModel;

namespace LanviRo.Desktop.Interfaces
{
	public interface ISidebarStoreView
	{
		event EventHandler StoreSelected;

		event EventHandler<CancelEventArgs> StoreDeselecting;
	}
}
