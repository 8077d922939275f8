using System;
using Solbenex.Components.Controls;
using LanviRo.Desktop.Views;

namespace LanviRo.Desktop.Interfaces
{
	internal interface IStoreView
	{
		event EventHandler SignInSignOut;
		event EventHandler<SearchTextEventArgs> Search;
		event EventHandler Home;
		
		HistoryController HistoryController { get; }
		
		void ShowProgress();
		void HideProgress();
        
        /// <summary>
        /// Returns the per-type content control; the store controller casts each result to the
        /// concrete control type it expects for that view.
        /// </summary>
        IStoreViewControl GetControl(StoreViewType type);

	    void SignInSignOutText(string text, bool enabled);
        
        void ShowStoreView(StoreViewType storeItemType, string searchTerm);
	}
}
