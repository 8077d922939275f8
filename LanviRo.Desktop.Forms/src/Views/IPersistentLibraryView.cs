/*
 * Declares MediaFields, a plain struct of track tag values such as title, artist, album, disc and
 * track numbers with their totals, year and compilation flags. It also declares the persistent
 * library view. That view extends ILibraryView with search text, a search filter and category item
 * lists, and a virtual mode fed by a RetrieveVirtualItemEventHandler together with a list size. It
 * also supports saving and restoring its state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Classes;

namespace LanviRo.Desktop.Views
{
	public struct MediaFields
	{
		public string title;
		public string artist;
		public string genre;
		public int rating;
		public string album;
		public string albumArtist;		
		public int disc;
		public int totalDiscs;
		public int track;
		public int totalTracks;
		public string composer;
		public int year;
		/// <summary>
		/// The compilationIndeterminate flag sits beside compilation, so a mixed state can be held
		/// where one bool alone could not express it.
		/// </summary>
		public bool compilation;
		public bool compilationIndeterminate;
	}
}

namespace LanviRo.Desktop.Interfaces
{
	public interface IPersistentLibraryView : ILibraryView
	{
		UserReorderableListViewHelper UserReorderableListViewHelper
		{
			get;
		}

		string SearchText { get; set; }

		void SetSearchFilter(FilterItems currentFilter);

		void SetSearchItems(SearchCategory searchCategory, int selectionIndex, IEnumerable<CategoryItem> categoryItems);

		event EventHandler SearchTextChanged;

		event EventHandler<FilterItemEventArgs> FilterSearch;

		event EventHandler<SearchCategoryEventArgs> SearchCategorySelected;

		void EnterVirtualMode(RetrieveVirtualItemEventHandler retrieveVirtualItemEventHandler);

		void SetVirtualListSize(int virtualListSize);

		MediaListViewItem CreateMediaListViewItem(IMedia media);

		PersistentLibraryState SaveState(bool beginUpdate);

		void RestoreState(PersistentLibraryState persistentLibraryState, bool restoreState);

		event EventHandler<MediaBrowserItemDragEventArgs> MediaBrowserItemDrag;
	}
}
