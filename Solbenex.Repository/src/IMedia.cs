/*
 * Declares one media item held by a repository. It covers identity and tag text, file size and
 * dates, play counters and rating, a read stream, deletion, relocation, thumbnail lookup and album
 * linkage. Each item exposes its owning IMediaRepository. Status is settable, and a StatusChanged
 * event carrying MediaStatusEventArgs is declared beside it.
 */
namespace Solbenex.Repository
{
	using System;
	using System.IO;
	using Solbenex.Components.Common;
	
	public interface IMedia : IIdHolder
	{
		string Title { get; }

		string FileName { get; }

		MediaType Type { get; }

		IMediaRepository MediaRepository { get; }

		bool Protected { get; }

		MediaStatus Status { get; set; }

		event EventHandler<MediaStatusEventArgs> StatusChanged;

		float DownloadPercentage { get; set; }

		ulong Size { get; }

		DateTime ModificationDate { get; }

		DateTime MetadataModDate { get; }

		DateTime CreationDate { get; }

		DateTime AddedDate { get; }

		bool CanRead { get; }

		Stream OpenRead();

		bool CanDelete { get; }

		void Delete();

		bool CanLocate { get; }

		Uri Location { get; }

		/// <summary>
		/// Takes both the new Uri and the previous one, so an implementation receives the old
		/// location alongside the new.
		/// </summary>
		void NewLocation(Uri toLocation, Uri fromLocation);

		IMetadata Metadata { get; }

		string Album { get; }
		string Artist { get; }
		string Genre { get; }
		string AlbumArtist { get; }
		int PlayCount { get; set; }
		int SkipCount { get; set; }
		int Rating { get; set; }
		int LastPlayPosition { get; set; }
		DateTime LastPlayDate { get; set; }
		bool AllowAutoDelete { get; set; }

		/// <summary>
		/// Takes a ThumbnailUpdated&lt;IMedia&gt; callback in addition to returning a Thumbnail.
		/// </summary>
		Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated);

		string ContentHash { get; }

		string ApplicationId { get; set; }

		int SortIndex { get; set; }
		
		void Save();

		IAlbum AlbumData { get; }

		void UpdateAlbum(IAlbum album);
	}
}
