/*
 * Keeps album thumbnails in an in-memory cache keyed by album id joined with the album's
 * modification time, so an album changed after caching no longer finds its old entry. Get, Add and
 * Contains reject a null album with ArgumentException before any lookup.
 */
using System;
using Solbenex.Components.Common;

namespace Solbenex.Repository {

	class AlbumArtworkCache {

		readonly InMemoryThumbnailCache cache;

		public AlbumArtworkCache() {
			cache = new InMemoryThumbnailCache(100);
		}

		public Thumbnail TryGet(IAlbum album) {

			if (album == null) {
				throw new ArgumentException("album is null");
			}
			return cache.TryGet(MakeKey(album));
		}

		public void Add(IAlbum album, Thumbnail thumbnail)
		{
			if (album == null)
			{
				throw new ArgumentException("album is null");
			}
			if (thumbnail == null)
			{
				throw new ArgumentException("thumbnail is null");
			}			
			cache.Add(MakeKey(album), thumbnail);
		}

		public bool Contains(IAlbum album)
		{
			if (album == null)
			{
				throw new ArgumentException("album is null");
			}
			return cache.Contains(MakeKey(album));
		}


		public void Invalidate(IAlbum album) {
			cache.Invalidate(MakeKey(album));
		}

		private string MakeKey(IAlbum album) {
			// For AlbumId 7 modified at 500 ticks the key is "7500".
			return String.Format("{0}{1}", album.AlbumId, album.ModificationDate.Ticks);
		}
	}
}
