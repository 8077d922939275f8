using System;
using System.Windows.Forms;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
	/// <summary>
	/// Store pages; searchTerm passed to ShowStoreView applies to the search results page.
	/// </summary>
	public enum StoreViewType
	{
		FrontPage,
		
		Albums,
		
		SearchResults,
		
		AlbumDetails,
		
		SongList
	}
	
	/// <summary>
	/// Contract for the store view: sign-in, search, navigation and page history.
	/// </summary>
	interface IStoreView
	{
		/// <summary>
		/// Sets the sign-in or sign-out text and whether the control is enabled.
		/// </summary>
		void SignInSignOutText(string signInSignOutMsgText, bool enable);

		event EventHandler SignInSignOut;

		event EventHandler<SearchTextEventArgs> Search;

		event EventHandler Home;

		void ShowStoreView(StoreViewType storeViewType, string searchTerm);

		/// <summary>
		/// Returns the control that hosts the given store page.
		/// </summary>
		Control GetControl(StoreViewType storeViewType);
		
		IHistoryController HistoryController { get; }
		
		void ShowProgress();

		void HideProgress();
	}
}
