/*
 * Holds the event-argument types for track, album, search and paging events, plus a helper that
 * builds the label for a page of search results. Each event-argument type has a read-only payload
 * set once in its constructor. The helper fills the ShowingCount resource format with the range of
 * results on the page.
 */
using System;
using System.Windows.Forms;
using LanviRo.Desktop.Controls.Properties;
using LanviRo.Infrastructure.Themes;

namespace LanviRo.Desktop.Controls {
	public class TrackEventArgs : EventArgs {
		public ThemeManager.Track Track { get; private set; }
		public TrackEventArgs (ThemeManager.Track track) {
			Track = track;
		}
	}

	/// <summary>
	/// Adds a Playback flag so handlers of track events also learn whether playback was requested
	/// or ended.
	/// </summary>
	public class TrackPlaybackEventArgs : TrackEventArgs {
		public bool Playback { get; private set; }
		public TrackPlaybackEventArgs (ThemeManager.Track track, bool playback) : base (track) {
			Playback = playback;
		}
	}

	public class AlbumASINEventArgs : EventArgs {
		public string ASIN { get; private set; }
		public AlbumASINEventArgs (string asin) {
			ASIN = asin;
		}		
	}
		
	public class AlbumEventArgs : EventArgs {
		public ThemeManager.Album Album { get; private set; }
		public AlbumEventArgs (ThemeManager.Album album) {
			Album = album;
		}
	}

	public class SeeAllEventArgs : EventArgs {
		public string SearchTerm { get; private set; }
		public SeeAllEventArgs (string searchTerm) {
			SearchTerm = searchTerm;
		}
	}

	public class GoToPageEventArgs : EventArgs {
		public string SearchTerm { get; private set; }
		public int Page { get; private set; }
		
		public GoToPageEventArgs (int page, string searchTerm) {
			Page = page;
			SearchTerm = searchTerm;
		}
	}

	public static class StoreUtil {
		public static string ShowingLabel<T> (ThemeManager.SearchResults<T> results, string searchItem) {
			// Page numbers start at 1, so page 3 with a page size of 20 starts at result 41.
			var resultsStart = (results.PageNumber - 1) * results.PageSize + 1;
			// Uses MatchCount, the number of items actually on this page, so a short last page
			// ends early. For example, start 41 with 7 matches gives 47, and zero matches gives
			// 40.
			var resultsEnd = resultsStart + results.MatchCount - 1;
				
			// The format receives start, end, total count and search item, in that order.
			return String.Format (Resources.ShowingCount, resultsStart, resultsEnd, 
				results.TotalCount, searchItem);
		}
	}
}
