/*
 * Decides whether a media item matches a search text in the fields chosen by the FilterItems
 * flags. Match compares lowercased text and returns true at the first field that contains it.
 */
namespace LanviRo.Model.Implementation {
	using LanviRo.Model.Interfaces;
	using Solbenex.Repository;
	using System;
	using System.Globalization;
	
	
	public class SearchTextPredicate {
		
		private readonly String searchText;
		
		private readonly FilterItems filterItems;
		
		public SearchTextPredicate(String searchText, FilterItems filterItems) {
			this.searchText = searchText;
			this.filterItems = filterItems;
		}
		
		public bool Match(IMedia media) {
			if (((filterItems & FilterItems.None) == FilterItems.None) || String.IsNullOrEmpty(searchText)) {
				return true;
			}
			// match search text
			String lSearchText = searchText.ToLower(CultureInfo.CurrentCulture);
			bool flag = false;
			if ((filterItems & FilterItems.Name) == FilterItems.Name) {
				flag = media.Title.ToLower(CultureInfo.CurrentCulture).Contains(lSearchText);
			}
			if (!flag && ((filterItems & FilterItems.Artist) == FilterItems.Artist)) {
				flag = media.Artist.ToLower(CultureInfo.CurrentCulture).Contains(lSearchText);
			}
			if (!flag && ((filterItems & FilterItems.Album) == FilterItems.Album)) {
				flag = media.Album.ToLower(CultureInfo.CurrentCulture).Contains(lSearchText);
			}
			if (!flag && ((filterItems & FilterItems.Genre) == FilterItems.Genre)) {
				flag = media.Genre.ToLower(CultureInfo.CurrentCulture).Contains(lSearchText);
			}
			return flag;
		}
	}
}
