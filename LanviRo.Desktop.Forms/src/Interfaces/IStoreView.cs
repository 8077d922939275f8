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
	internal interface IStoreView
	{
		event EventHandler SignInSignOut;
		event EventHandler<SearchTextEventArgs> Search;
		event EventHandler Home;
		
		IHistoryController HistoryController { get; }
		
		void ShowProgress();
		void HideProgress();
        
        /// <summary>
        /// Returns the control that hosts the given store page; the store controller casts each
        /// result to the concrete control type it expects for that page.
        /// </summary>
        Control GetControl(StoreViewType type);

	    /// <summary>
	    /// Sets the sign-in or sign-out text and whether the control is enabled.
	    /// </summary>
	    void SignInSignOutText(string text, bool enabled);
        
        void ShowStoreView(StoreViewType storeItemType, string searchTerm);
	}
}
