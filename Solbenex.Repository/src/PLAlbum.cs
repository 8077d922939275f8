/*
 * Exposes one persisted album record through IAlbum and sends saving and deletion to the owning
 * PersistentLibraryRepository. Artwork lives as a file in ArtworkFileStore, and the record keeps
 * only its file name and an encryption flag. Every method that changes artwork first takes a
 * repository-less snapshot of the record. After saving, it hands that snapshot to Thumbnailer so
 * the cached thumbnail for the old state is invalidated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;

using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
	public class PLAlbum : IAlbum
	{
		private IAlbumData albumData;
		private readonly PersistentLibraryRepository persistentLibraryRepository;
		
		internal PLAlbum( IAlbumData albumData, PersistentLibraryRepository persistentLibraryRepository )
		{
			this.albumData = albumData;
			this.persistentLibraryRepository = persistentLibraryRepository;
		}
		
		public virtual int NativeId
		{
			get { return albumData.Id; }
		}
		
		public virtual string AlbumId
		{
			get { return albumData.AlbumId; }
		}

		internal Solbenex.PersistentMediaLibrary.IAlbumData AlbumData
		{
			get { return albumData; }
		}

		public virtual String Name
		{
			get 
            {
                // Placeholder names that AlbumUtility treats as unknown are reported as an empty
                // string instead of the placeholder text.
                if (!AlbumUtility.IsUnknownValue(albumData.Name))
                    return albumData.Name;

                return String.Empty; 
            }
		}

        public virtual String Artist
        {
            get
            {
                if (!AlbumUtility.IsUnknownValue(albumData.Artist))
                    return albumData.Artist;

                return String.Empty;
            }
        }

		public virtual int TrackCount
		{
			get { return albumData.TrackCount; }
		}

		public virtual IResource Artwork
		{
			get
			{
				// Artwork needs both a stored file name and an existing file on disk. A record
				// pointing at a deleted file yields null, not a resource that fails later.
				if( !string.IsNullOrEmpty(albumData.ArtworkUrl) )
				{
                    string file = ArtworkFileStore.Instance.GetFullFilePath(albumData);
					if (!File.Exists(file))
						return null;

					return new FileResource(file, albumData.IsArtworkEncrypted);
				}
                return null;
            }
        }

		public virtual DateTime ModificationDate
		{
			get { return albumData.ModificationDate; }
		}

		public virtual void Save()
		{
			persistentLibraryRepository.Update(this);
		}

		public virtual void Delete()
		{
			persistentLibraryRepository.Delete(this);
		}

		public virtual void CopyArtwork( IResource sourceArtwork, ProgressDelegate progress )
		{
			if( sourceArtwork != null )
			{
				// The snapshot is taken before the record changes, so Thumbnailer invalidates by
				// the old artwork state.
				IAlbum oldIAlbum = this.Clone();
				FileInfo fi = ArtworkFileStore.Instance.AddArtwork( sourceArtwork );
				albumData.IsArtworkEncrypted = sourceArtwork.IsEncrypted;
				// Only the file name is stored; GetFullFilePath rebuilds the full path from the
				// record when Artwork is read.
				albumData.ArtworkUrl = fi.Name;
				Save();
				Thumbnailer.Instance.Invalidate( oldIAlbum );
			}
		}

		public virtual void RemoveArtwork()
		{
			IAlbum oldAlbum = this.Clone();
            // The file is removed while the record still holds its name, and only then is the name
            // cleared.
            ArtworkFileStore.Instance.RemoveArtwork(albumData);
            albumData.ArtworkUrl = null;
            albumData.IsArtworkEncrypted = false;
            Save();
			Thumbnailer.Instance.Invalidate( oldAlbum );
		}

		public virtual Thumbnail GetThumbnail()
		{
			return Thumbnailer.Instance.GetThumbnail( this );
		}
		
		public void SetThumbnail( Thumbnail thumbnail )
		{
			IAlbum oldAlbum = this.Clone();
			
			bool thunbnailIsNull = ( thumbnail == null );
			// A null thumbnail on an album with no stored artwork skips the save entirely.
			// Invalidation and file removal below still run.
			if( !thunbnailIsNull || !string.IsNullOrEmpty( albumData.ArtworkUrl ) )
			{
                if (thumbnail != null)
                {
                    // The default thumbnail is never written to the store, and returning here also
                    // skips the invalidation below.
                    if (thumbnail.IsDefault)
                        return;

                    FileInfo fi = ArtworkFileStore.Instance.AddArtwork(this, thumbnail);
                    albumData.IsArtworkEncrypted = false;
                    albumData.ArtworkUrl = fi.Name;
                }
                else
                {
                    albumData.IsArtworkEncrypted = false;
                    albumData.ArtworkUrl = null;
                }
				Save();
			}
            Thumbnailer.Instance.Invalidate(oldAlbum);
            // Removal uses the snapshot because albumData's ArtworkUrl was cleared above and no
            // longer names the old file.
            if (thunbnailIsNull)
                ArtworkFileStore.Instance.RemoveArtwork( oldAlbum );
		}

        public bool IsUnknownAlbum
        {
            get
            {
                return AlbumUtility.IsUnknownValue(albumData.Name);
            }
        }

        public System.Collections.Generic.IEnumerable<IMedia> GetMedia()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The copy has no repository, so it serves only as a snapshot for Thumbnailer and
        /// ArtworkFileStore; Save or Delete on it has nothing to call.
        /// </summary>
        private IAlbum Clone()
        {
            return new PLAlbum( albumData.Clone(), null );
        }
    }
}
