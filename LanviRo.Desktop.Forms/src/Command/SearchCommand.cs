/*
 * Defines cancelable music catalogue queries built on ThemeManager. A base class records whether
 * the search comes from history navigation. The subclasses cover a term search over tracks and
 * albums, a top-charts query, and a single album lookup. Each subclass stores its request in the
 * constructor and exposes the results as properties filled by ExecuteCommand.
 */
using LanviRo.Infrastructure;
using LanviRo.Infrastructure.Themes;
using LanviRo.Model.Implementation;

namespace LanviRo.Desktop.Command
{
	public abstract class SearchCommand : CancelableCommandBase
	{
		/// <summary>
		/// Only carried to the caller; none of these commands reads it while searching.
		/// </summary>
		public bool IsNavigatingHistory { get; private set; }

		protected SearchCommand(bool isNavigatingHistory)
		{
			IsNavigatingHistory = isNavigatingHistory;
		}
	}

	public class SearchMusicCommand : SearchCommand
	{
		public ThemeManager.SearchResults<ThemeManager.Track> Tracks { get; private set; }
		public ThemeManager.SearchResults<ThemeManager.Album> Albums { get; private set; }

		public string SearchTerm { get; private set; }
		public int TracksPageSize { get; private set; }
		public int TracksPageNumber { get; private set; }
		public int AlbumsPageSize { get; private set; }
		public int AlbumsPageNumber { get; private set; }

		public SearchMusicCommand(string searchTerm, int tracksPageSize, int tracksPageNumber, int albumsPageSize,
		                          int albumsPageNumber, bool isNavigatingHistory)
			: base(isNavigatingHistory)
		{
			SearchTerm = searchTerm;
			TracksPageSize = tracksPageSize;
			TracksPageNumber = tracksPageNumber;
			AlbumsPageSize = albumsPageSize;
			AlbumsPageNumber = albumsPageNumber;
		}

		protected override void ExecuteCommand()
		{
			// A page size of zero or less skips that query, and cancellation is checked before
			// each query. A command canceled after the track search therefore keeps Tracks but
			// leaves Albums null.
			if (TracksPageSize > 0 && !IsCanceled)
			{
				Tracks = ThemeManager.SearchTracks(SearchTerm, TracksPageSize, TracksPageNumber, ThemeManager.AssociateTag);
			}
			if (AlbumsPageSize > 0 && !IsCanceled)
			{
				Albums = ThemeManager.SearchAlbums(SearchTerm, AlbumsPageSize, AlbumsPageNumber, ThemeManager.AssociateTag);
			}
		}
	}

	public class SearchTopMusicCommand : SearchCommand
	{
		public ThemeManager.SearchResults<ThemeManager.Track> Tracks { get; private set; }
		public ThemeManager.SearchResults<ThemeManager.Album> Albums { get; private set; }

		public int AlbumsPageSize { get; private set; }
		public int AlbumsOffset { get; private set; }
		public int TracksPageSize { get; private set; }
		public int TracksOffset { get; private set; }
		public bool NewReleases { get; private set; }

		public SearchTopMusicCommand(bool isNavigatingHistory, int albumsPageSize, int albumsOffset, int tracksPageSize,
		                             int tracksOffset)
			: base(isNavigatingHistory)
		{
			AlbumsPageSize = albumsPageSize;
			AlbumsOffset = albumsOffset;
			TracksPageSize = tracksPageSize;
			TracksOffset = tracksOffset;
			// The new-releases preference is read when the command is built, not when it runs, so
			// a later preference change does not affect an already created command.
			NewReleases = DtModel.Instance.UserPreferences.ShowTopNewReleases;
		}

		protected override void ExecuteCommand()
		{
			// Albums are fetched before tracks here, the reverse of SearchMusicCommand, with the
			// same page-size and cancel checks.
			if (AlbumsPageSize > 0 && !IsCanceled)
			{
				Albums = ThemeManager.TopAlbums(AlbumsPageSize, AlbumsOffset, NewReleases, ThemeManager.AssociateTag);
			}
			if (TracksPageSize > 0 && !IsCanceled)
			{
				Tracks = ThemeManager.TopTracks(TracksPageSize, TracksOffset, NewReleases, ThemeManager.AssociateTag);
			}
		}
	}

	public class SearchAlbumCommand : SearchCommand
	{
		public ThemeManager.Album Album { get; private set; }
		private readonly string albumAsin;
		
		public SearchAlbumCommand(bool isNavigatingHistory, string albumAsin)
			: base(isNavigatingHistory)
		{
			this.albumAsin = albumAsin;
		}

		protected override void ExecuteCommand()
		{
			// Runs the lookup without checking cancellation.
			Album = ThemeManager.LookupAlbum(albumAsin, ThemeManager.AssociateTag);
		}
	}
}
