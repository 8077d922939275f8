/*
 * Presents an album row from the proxy database of a device-backed media repository as an IAlbum.
 * Reads come straight from the AlbumRecord. Artwork is resolved to files through the underlying
 * DeviceRepository and filtered by thumbnail type and the artwork-sync setting. Writes run inside
 * NHibernate sessions: Delete removes the album row, and CopyArtwork first writes the image to the
 * device through the repository. It then points the album and its audio media at a shared
 * thumbnail record and drops the previous record if nothing else uses it.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;
using NHibernate;

namespace Solbenex.Repository
{
    internal class ProxyAlbum : IAlbum
    {
        /// <summary>
        /// Thumbnail record type codes: 1 marks encrypted artwork, 0 plain artwork; other values
        /// are ignored by Artwork.
        /// </summary>
        const int GRACENOTE_TYPE = 1;
        const int DEFAULT_TYPE = 0;

        private AlbumRecord albumRecord;
        private ProxyMediaRepository mediaRepository;

        public ProxyAlbum( AlbumRecord albumRecord, ProxyMediaRepository mediaRepository )
        {
            if( albumRecord == null )
                throw new ArgumentException( "Can't create ProxyAlbum without album record!" );

            this.albumRecord = albumRecord;
            this.mediaRepository = mediaRepository;
        }

        public virtual int NativeId
        {
            get { return albumRecord.Id; }
        }

        public virtual string AlbumId
        {
            // The id is computed from artist name and album name, with an empty artist name when
            // the album has no artist record.
            get { return AlbumUtility.ComputeAlbumId( albumRecord.ArtistRecord != null ? albumRecord.ArtistRecord.Name : string.Empty, albumRecord.Name ); }
        }

        public virtual string Name
        {
            get
            {
                if (!AlbumUtility.IsUnknownValue(albumRecord.Name))
                    return albumRecord.Name;

                return String.Empty;
            }
        }

        public virtual string Artist
        {
            get
            {
                String artist = albumRecord.ArtistRecord != null ? albumRecord.ArtistRecord.Name : string.Empty;
                if (!AlbumUtility.IsUnknownValue(artist))
                    return artist;

                return String.Empty;
            }
        }

        public virtual int TrackCount
        {
            get { return 0; }
        }

        public virtual IResource Artwork
        {
            get
            {
                MediaThumbnailRecord thumbnailRecord = albumRecord.Thumbnail;

                if (thumbnailRecord != null)
                {
                    // Encrypted artwork is hidden whenever artwork sync is turned off for the
                    // repository.
                    if (thumbnailRecord.Type == GRACENOTE_TYPE && !mediaRepository.IsArtworkSyncEnabled)
                        return null;

                    // Only a DeviceRepository can resolve the stored location to a file; any other
                    // repository type yields no artwork.
                    DeviceRepository deviceRepo = mediaRepository.RealRepository as DeviceRepository;
                    if (deviceRepo != null)
                    {
                        Solbenex.Components.Device.IFile file = deviceRepo.GetFile(thumbnailRecord.Location);

                        if (file == null)
                            return null;

                        if (thumbnailRecord.Type == GRACENOTE_TYPE)
                            return new GracenoteFileResource(file);

                        if (thumbnailRecord.Type == DEFAULT_TYPE)
                            return new DeviceFileResource(file);

                        // don't recognize this, so exclude it
                        return null;
                    }
                    else
                        return null;
                }

                return null;
            }
        }

        public virtual void Save()
        {
            throw new InvalidOperationException();
        }

        public virtual void Delete()
        {
            mediaRepository.Transact( delegate( ISession session )
            {
                ProxyDatabase database = mediaRepository.Database;
                database.RemoveAlbum( session, albumRecord );
            } );

        }

        public virtual DateTime ModificationDate
        {
            get
            {
                // A thumbnail's date takes precedence, so changing artwork alone also changes the
                // album's reported modification date.
                if( albumRecord.Thumbnail != null )
                    return albumRecord.Thumbnail.ModificationDate;
                else
                    return albumRecord.ModificationDate;
            }
        }

        public virtual void CopyArtwork( IResource artwork, ProgressDelegate progress )
        {
            if( artwork == null )
                return;

            string artworkDeviceFilePath = mediaRepository.InsertThumbnail( artwork, progress );

            // An empty path means nothing was written to the device, so the database is left
            // untouched.
            if( string.IsNullOrEmpty( artworkDeviceFilePath ) )
                return;

            ProxyDatabase database = mediaRepository.Database;

            database.Transact( delegate( ISession session )
            {
                // The album is reloaded in this session so the updates below apply to a
                // session-attached instance; this local shadows the field.
                AlbumRecord albumRecord = session.Load<AlbumRecord>(this.albumRecord.Id);
                MediaThumbnailRecord existingThumbnailRecord = albumRecord.Thumbnail;

                MediaThumbnailRecord newThumbnailRecord = null;
                bool removeOld = false;

                // Paths are compared ignoring case, so 'A.JPG' and 'a.jpg' reuse the existing
                // record and only its type and date are refreshed.
                if ( existingThumbnailRecord != null && existingThumbnailRecord.Location.Equals(artworkDeviceFilePath, StringComparison.OrdinalIgnoreCase))
                {
                    // same thumbnail path? just change the type
                    newThumbnailRecord = existingThumbnailRecord;
                }
                else
                {
                    // A record already stored at this location, for example one shared by another
                    // album, is reused rather than duplicated.
                    MediaThumbnailRecord thumbInUse = database.GetThumbnailByLocation( session, artworkDeviceFilePath );

                    if( thumbInUse != null )
                        newThumbnailRecord = thumbInUse;
                    else
                        newThumbnailRecord = new MediaThumbnailRecord();

                    removeOld = true;
                }

                newThumbnailRecord.Type = artwork.IsEncrypted ? GRACENOTE_TYPE : DEFAULT_TYPE;
                newThumbnailRecord.ModificationDate = DateTimeUtility.NormalizeResolution( DateTime.Now );
                newThumbnailRecord.Location = artworkDeviceFilePath;

                // The thumbnail is saved before the album and media refer to it, so a new record
                // has been passed to the session by the time they are updated.
                session.SaveOrUpdate( newThumbnailRecord );

                // update the album record to the new date and thumbnail
                albumRecord.ModificationDate = DateTimeUtility.NormalizeResolution( DateTime.Now );
                albumRecord.Thumbnail = newThumbnailRecord;

                session.Update( albumRecord );

                // update all audio media of this album to the new thumbnail
                IList<MediaRecord> medias = database.GetMediaByAlbum( session, albumRecord );
                foreach( MediaRecord mr in medias )
                {
                    // Only audio media are repointed; other media of the album keep their own
                    // thumbnails.
                    if( mr.Type == MediaType.Audio )
                    {
                        mr.Thumbnail = newThumbnailRecord;
                        session.Update( mr );
                    }
                }

                // This runs last, after the album and all its audio media have been moved to the
                // new record, so the old record is checked after those references are gone.
                if( removeOld )
                    database.RemoveThumbnailIfOrphaned( session, existingThumbnailRecord );
            } );
        }

        public virtual void RemoveArtwork()
        {
            mediaRepository.DeleteThumbnail( albumRecord );
        }

        public virtual Thumbnail GetThumbnail()
        {
            if( !mediaRepository.IsArtworkSyncEnabled )
                return null;

            return Thumbnailer.Instance.GetThumbnail( this );
        }

        public void SetThumbnail( Thumbnail thumbnail )
        {
            throw new NotSupportedException();
        }

        public bool IsUnknownAlbum
        {
            get
            {
                return AlbumUtility.IsUnknownValue(albumRecord.Name);
            }
        }

        public System.Collections.Generic.IEnumerable<IMedia> GetMedia()
        {
            return mediaRepository.GetMediaByAlbum(AlbumId);
        }
    }

}
