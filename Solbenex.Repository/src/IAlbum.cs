using System;
using System.Collections.Generic;

namespace Solbenex.Repository
{
    /// <summary>
    /// Album whose artwork and media can be managed as one unit.
    /// </summary>
    public interface IAlbum
    {
		// Completely PL specific; please don't pull this out for now.
		int NativeId { get; }

		string AlbumId { get; }
        string Name { get; }
        string Artist { get; }
        int TrackCount { get; }

		IResource Artwork { get; }
		DateTime ModificationDate { get; }

		void Save();
		void Delete();
		void CopyArtwork(IResource sourceArtwork, Solbenex.Components.Common.ProgressDelegate progress);
		void RemoveArtwork();
		Solbenex.Components.Common.Thumbnail GetThumbnail();
		void SetThumbnail(Solbenex.Components.Common.Thumbnail thumbnail);

		// The idea is that some subclasses might not support this interface.
		// This is used to batch album art changes to all songs in an album prior to
		// iPod being ejected.
		bool IsUnknownAlbum { get; }
		/// <summary>
		/// Media belonging to this album.
		/// </summary>
		IEnumerable<IMedia> GetMedia();
    }
}
