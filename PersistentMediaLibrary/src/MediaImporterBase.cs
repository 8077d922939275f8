using System;
using System.Collections.Generic;
using DC=Solbenex.Components;
using Solbenex.Components.Common;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary {
    /// <summary>
    /// Imports media from a media source (e.g. iTunes).
    /// </summary>
    public abstract class MediaImporterBase : IPLImporter
    {
        /// <summary>Gets a short string that describes this type of media source with 
        /// terms that are visible to the user (e.g. "iTunes library").</summary>
        public abstract string Description { get; }

        /// <summary>
        /// The data-access objects are created per importer from the same session factory. Callers
        /// pass the session into each lookup.
        /// </summary>
        protected readonly IPLSessionFactory sessionFactory;
        protected readonly IPlaylistDataAccess playlistDataAccess;
        protected readonly DatabaseInfoAccess databaseInfoAccess;
        protected readonly IMediaDataAccess mediaDataAccess;
        protected readonly AlbumDataAccess albumDataAccess;
        /// <summary>
        /// allMedia and allAlbums are caches shared with the caller, and are replaced with empty
        /// ones when null. updatedMedia and importedMedia stay null if passed as null.
        /// </summary>
        protected readonly IDictionary<string, MediaData> allMedia;
        protected readonly IDictionary<string, MediaData> updatedMedia;
        protected readonly IDictionary<string, MediaData> importedMedia;
        protected readonly IDictionary<string, IAlbumData> allAlbums;
        
        protected readonly bool fixMetadata;

        protected MediaImporterBase(IPLSessionFactory sessionFactory, IDictionary<string, MediaData> allMedia, 
        IDictionary<string, MediaData> updatedMedia,
        IDictionary<string,MediaData> importedMedia,
        IDictionary<string,IAlbumData> allAlbums,
        bool fixMetadata) {
            this.sessionFactory = sessionFactory;
            playlistDataAccess = new PlaylistDataAccess(sessionFactory);
            databaseInfoAccess=new DatabaseInfoAccess(sessionFactory);
            mediaDataAccess=new MediaDataAccess(sessionFactory);
            albumDataAccess=new AlbumDataAccess(sessionFactory);
            
            this.allMedia=allMedia;
            this.updatedMedia=updatedMedia;
            this.importedMedia=importedMedia;
            // A fresh dictionary here is private to this importer, so tracks it finds are not seen
            // by the caller.
            if (allMedia==null) this.allMedia=new Dictionary<string,MediaData>();

            this.allAlbums=allAlbums;
            if (allAlbums==null) this.allAlbums=new Dictionary<string,IAlbumData>();
            this.fixMetadata=fixMetadata;
        }
        
        /// <summary>
        /// Quick scan of the media file to determine whether something has
        /// changed. This is called by the main thread on a regular basis
        /// so should be a quick check.
	    /// <para>If changes have occurred then this should import the changes
	    /// into the properties at least.</para>
		/// </summary>
		public virtual void Scan(PLProgress plProgress) {
	        // Times the whole scan. The import step is skipped entirely when CanImport returns
	        // false.
	        using(new TimeLogger(GetType()+" UpdateDatabase")) {
	            if (CanImport())
                    ImportMediaList(plProgress); //We don't allow the import to be cancelable
	        }
		}
		
        public virtual void ReimportPlaylists(PLProgress plProgress,OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist) {
            // initialImport is false, so subclasses treat this as a re-import, and the handler
            // decides about playlists edited since import.
            ImportPlaylists(false,plProgress,overwriteModifiedPlaylist);
        }
        
        protected static bool PlaylistHasBeenModified(IPlaylistData playlistData) {
            // A playlist counts as modified only when it was changed strictly after its last
            // import time.
            return playlistData.ModifiedDate>playlistData.ImportedDate;
        }

        /// <summary>Queries whether the media importer is ready to schedule the task.</summary>
        public virtual bool CanImport() {
            return true;
        }

        /// <summary>
        /// Subclasses that support importing must override both of these, or Scan and
        /// ReimportPlaylists throw.
        /// </summary>
        protected virtual void ImportPlaylists(bool initialImport,PLProgress plProgress,OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist) { throw new NotSupportedException();}	
        protected virtual void ImportMediaList(PLProgress plProgress) { throw new NotSupportedException();}

        //Try to locate an existing IMediaData based on a Uri
        protected virtual MediaData GetExisting(Uri uri,ISession session) {
            // Cache keys are the Uri's ToString form, so two Uris for the same file that format
            // differently are cached separately.
            string uriString=uri.ToString();
            MediaData md;
            if (allMedia.TryGetValue(uriString,out md)) {
                return md;
            }
            md=mediaDataAccess.CheckForExisting<MediaData>(uri,session);
            // Only found items are cached. A miss is looked up in the database again on every
            // call.
            if (md!=null) allMedia[uriString]=md;
            return md;
        }
        
        
        protected virtual IAlbumData GetExistingAlbum(string albumArtist,string albumName,ISession session) {
            // Albums are keyed by the computed id, so the same artist and album name always
            // resolve to one cache entry.
            string albumId=AlbumUtility.ComputeAlbumId(albumArtist,albumName);
            IAlbumData album;
            if (allAlbums.TryGetValue(albumId,out album)) return album;
            album=albumDataAccess.GetByAlbumId(albumId,session);
            if (album!=null) allAlbums[albumId]=album;
            return album;
        }
        protected virtual void InitAlbumData(ISession session,MediaData mediaData,ICollection<IAlbumData> albumList,IMetadata sourceMetadata) {
            // Album linking applies only to audio that is not a podcast episode.
            if(mediaData.Type != MediaType.Audio || mediaData is PodcastEpisode) return;
            // if we have not cached the metadata, then try to get it now
            if (mediaData.Metadata == null)
            {
                // Once metadata is freshly extracted, the album shortcut below is skipped and the
                // album is always looked up again.
                mediaData.Metadata = PLImporterUtil.ExtractMetadata(mediaData);
            }
            else
            {
                // check the album data cache to see if we need to do anything
                string artist = mediaData.Metadata.AlbumArtist;
                string album = mediaData.Metadata.Album;
                // The current album is kept only when both values are known and match exactly.
                // Unknown values always force a new lookup.
                if (mediaData.AlbumData != null
                    && !AlbumUtility.IsUnknownValue(artist)
                    && !AlbumUtility.IsUnknownValue(album)
                    && mediaData.AlbumData.Artist == artist
                    && mediaData.AlbumData.Name == album)
                {
                    // in this case the current album data is identical to the source metadata, so we are done
                    return;
                }
            }

            // if we have some more accurate metadata from elsewhere, use that to look up the album data

            if (sourceMetadata != null && String.IsNullOrEmpty(mediaData.Metadata.AlbumArtist))
            {
                // Source metadata only fills an empty album artist and never replaces an existing
                // one.
                mediaData.Metadata.AlbumArtist = sourceMetadata.AlbumArtist;
            }

            mediaData.AlbumData = GetExistingAlbum(mediaData.Metadata.AlbumArtist, mediaData.Metadata.Album, session);
            
            if (mediaData.AlbumData == null)
            {
                mediaData.AlbumData = PLImporterUtil.CreateAlbumData(mediaData.Metadata);
                // The new album is cached immediately, so later tracks of the same album reuse
                // this instance instead of creating duplicates.
                allAlbums[mediaData.AlbumData.AlbumId] = mediaData.AlbumData;
                if (albumList != null) {
                    albumList.Add(mediaData.AlbumData);
                }
            }
        }
    }
}
