/*
 * Sidebar search entry that raises a single event, SearchSelected.
 */
using System;

namespace LanviRo.Desktop.Interfaces
{
	public interface ISidebarSearchView
	{
		event EventHandler SearchSelected;
	}
}
