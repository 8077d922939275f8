/*
 * Presents a stored media record as IMedia. Cheap fields such as title, rating and play counts
 * come from the MediaRecord, while file access, status and location go through the underlying
 * device media, which is fetched from the real repository on first use and then held. Assigning
 * Record rebuilds the metadata view and, for music, resolves the album. The play-statistics
 * setters stamp MetadataModDate only on a real change, and Save copies those fields onto a freshly
 * loaded record inside a session transaction.
 */
using System;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.Components.Device;

using NHibernate;

namespace Solbenex.Repository {

    /// Encapuslates access to the actual IMedia object.  It is costly to retrieve, so
    /// we only want to do it if absolutely necessary.  Once we retrieve the non-proxied media
    /// object, we cache it.  The consumer of this object is responsible for releasing the actual 
    /// media object because the model does not use the media object after retrievel.
    class ProxyMedia : IMedia {

        readonly ProxyMediaRepository mediaRepository;
        protected MediaRecord mediaRecord;

        /// <summary>
        /// Null until RealMedia is first read or a non-null media is passed in; assignments go
        /// through the RealMedia setter so the status event gets wired.
        /// </summary>
        IMedia realMedia;
        IMetadata metadata;
		/// <summary>
		/// Set only when Record is assigned a music record; while null, Album and AlbumArtist
		/// return empty strings.
		/// </summary>
		IAlbum albumData;

        public ProxyMedia(MediaRecord mediaRecord, IMedia realMedia, ProxyMediaRepository mediaRepository)
        {
            this.mediaRepository = mediaRepository;
			// Record is set after mediaRepository because its setter passes the repository on to
			// resolve the album.
			Record = mediaRecord;
			RealMedia = realMedia;
        }

        internal MediaRecord Record {
			get { return mediaRecord; }
			set {
                mediaRecord = value;
				// Metadata is rebuilt whenever Record is assigned, keeping it in step with the
				// current record.
				metadata = ProxyUtility.AsMetadata(mediaRecord);
				if (metadata.Type == MediaType.music) {//only tracks has album
					albumData = ProxyUtility.GetAlbumFor(mediaRecord, mediaRepository);
				}
			}
		}

        public string Id {
            get { 
                return mediaRecord.MediaId; 
            }
        }

        public string Signature {
            get {
                return mediaRecord.Signature;
            }
        }

        public string FileName {
			get { 
				// Reading RealMedia can trigger the lazy load from the real repository, so even
				// this getter can be costly on first access.
				if (RealMedia != null) {
					return RealMedia.FileName;
				}
				return string.Empty;
			}
        }

        public string Title {
            get {
                return mediaRecord.Title;
            }
        }

        public MediaType Type {
            get {
                return mediaRecord.Type;
            }
        }

        public IMediaRepository MediaRepository {
            get {
                return mediaRepository;
            }
        }

        public bool Protected {
			get { 
	            return mediaRecord.IsProtected;
			}
        }

        public ulong Size {
            get {
                return (ulong)mediaRecord.Size;
            }
        }
        
        public DateTime ModificationDate {
            get {
                return RealMedia.ModificationDate;
            }
        }

        public DateTime MetadataModDate {
            get {
                return mediaRecord.ModificationDate;
            }
            set {
                // Values are normalised by DateTimeUtility before storing, so reading back may not
                // return exactly what was set.
                mediaRecord.ModificationDate = DateTimeUtility.NormalizeResolution(value);
            }
        }

        public DateTime CreationDate {
            get {
                return mediaRecord.CreationDate;
            }
        }

        public DateTime AddedDate {
            get {
                return mediaRecord.ImportDate;
            }
        }

        public bool CanRead {
            get { 
                return RealMedia != null && RealMedia.CanRead;
            }
        }

        public Stream OpenRead() {
            if (RealMedia == null) {
                // The message carries the record id, or "?" when there is no record.
                throw new MissingRealMediaException("Missing RealMedia: mediaRecord.Id = " 
                    + (mediaRecord != null ? mediaRecord.Id.ToString() : "?"));
            }
            return RealMedia.OpenRead();
        }

        public bool CanDelete {
            get {
                if (RealMedia == null) {
                    return false;
                }
                return RealMedia.CanDelete;
            }
        }

        public void Delete() {
            // Nothing happens when the device media cannot be loaded; otherwise the device file is
            // removed first and then the database record.
            if (RealMedia != null) {
                RealMedia.Delete();
                mediaRepository.Delete(mediaRecord);
            }
        }

        public bool CanLocate {
            get { 
                if (RealMedia == null) {
                    return false;
                }
                return RealMedia.CanLocate;
            }
        }

        public Uri Location {
            get { 
                if (RealMedia == null) {
                    return null;
                }
                return RealMedia.Location; 
            }
        }

        public IMetadata Metadata {
            get { return metadata; }
        }

        public string Album {
			get {
				if (albumData == null) {
					return string.Empty;
				}
				return albumData.Name;
			}
        }

        public string Artist {
            get {
                // Artist names that AlbumUtility treats as unknown are reported as empty strings,
                // the same as a missing artist record.
                if (mediaRecord.ArtistRecord == null || AlbumUtility.IsUnknownValue(mediaRecord.ArtistRecord.Name)) {
                    return string.Empty;                
                } else {
                    return mediaRecord.ArtistRecord.Name;
                }
            }
        }

        public string Genre {
            get {
                if (mediaRecord.GenreRecord == null || AlbumUtility.IsUnknownValue(mediaRecord.GenreRecord.Name)) {
                    return string.Empty;
                } else {
                    return mediaRecord.GenreRecord.Name;
                }
            }
        }

        public string AlbumArtist {
			get {
				if (albumData == null) {
					return string.Empty;
				}
				return albumData.Artist;				
			}
		}

        public IAlbum AlbumData {
			get { return albumData; }
		}

        public virtual int PlayCount {
            get {
                return mediaRecord.PlayCount;
            }
            set {
                // Only a changed value updates the record and stamps MetadataModDate with the
                // current time, so assigning the same count again leaves the modification date
                // alone.
                if (mediaRecord.PlayCount != value) {
                    mediaRecord.PlayCount = value;
                    this.MetadataModDate = DateTime.Now;
                }
            }
        }
        
        /// <summary>
        /// SkipCount is held only in this object; it is neither read from nor written to the media
        /// record.
        /// </summary>
        public int SkipCount {
            get;
            set;
        }
        
        public int Rating {
            get {
                return mediaRecord.Rating;
            }
            set {
                if (mediaRecord.Rating != value) {
                    mediaRecord.Rating = value;
                    MetadataModDate = DateTime.Now;
                }
            }
        }

        public int LastPlayPosition {
            get {
                return mediaRecord.LastPlayPosition;
            }
            set {
                if (mediaRecord.LastPlayPosition != value) {
                    mediaRecord.LastPlayPosition = value;
                    MetadataModDate = DateTime.Now;
                }
            }
        }

        public DateTime LastPlayDate {
            get {
                return mediaRecord.LastPlayDate;
            }
            set {
                if (mediaRecord.LastPlayDate != value) {
                    mediaRecord.LastPlayDate = value;
                    MetadataModDate = DateTime.Now;
                }
            }
        }

        public void Save() {

            // The record is reloaded by media id inside the transaction so the session updates its
            // own attached instance rather than the detached mediaRecord.
            mediaRepository.Transact( delegate(ISession session) {    
                ProxyDatabase db = mediaRepository.Database;

                // get current media record from db
                MediaRecord newMediaRecord = db.GetByMediaId<MediaRecord>(session, this.Id);
                
                // update existing MediaRecord and save     
                if (newMediaRecord != null) {
                    // When no stored record matches this id, the copy and update are skipped and
                    // the save writes nothing.
                    CopyMediaRecord(mediaRecord, newMediaRecord);
                    session.Update(newMediaRecord);
                } 
            });
        }
    
        /// <summary>
        /// Copies only the play statistics and the metadata modification date; title, type and
        /// other fields on the loaded record stay as stored.
        /// </summary>
        private static void CopyMediaRecord(MediaRecord from, MediaRecord to) {                    
            to.PlayCount = from.PlayCount;
            to.Rating = from.Rating;
            to.LastPlayPosition = from.LastPlayPosition;
            to.LastPlayDate = from.LastPlayDate;
            to.ModificationDate = from.ModificationDate;
        }

        public bool AllowAutoDelete {
            get {
                return RealMedia.AllowAutoDelete;
            }
            set {
                RealMedia.AllowAutoDelete = value;
            }
        }

        public Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated) {
            Thumbnail t = null;
            
            // Music prefers its album's artwork; other types, or music whose album yields none,
            // fall back to the device media's thumbnail, with the callback passed through.
            if (this.Type == MediaType.music && this.AlbumData != null) {
                t = this.AlbumData.GetThumbnail();
            }

            // Podcasts rely on a thumbnail that is synced with ipod                
            // replicate the functionality for playing media->dap 
            if (t == null) {
                if (RealMedia == null) {
                    // Returns null without using the callback when the device media cannot be
                    // loaded.
                    return null;
                }

                t = RealMedia.GetThumbnail(thumbnailUpdated);
            }
            return t;
        }

        public float DownloadPercentage {
            get { 
                return RealMedia.DownloadPercentage; 
            }
            set { 
                RealMedia.DownloadPercentage = value;
            }
        }

        public int SortIndex {
			get { 
				return RealMedia.SortIndex;
			}
			set { 
				RealMedia.SortIndex = value;
			}
		}

        public string ContentHash {
			get { 
				return RealMedia.ContentHash;
			}
		}

        public string ApplicationId {
            get { 
                return RealMedia.ApplicationId; 
            }
            set { 
                RealMedia.ApplicationId = value;
            }
        }              
        
        public void NewLocation(Uri toLocation, Uri fromLocation) {
            RealMedia.NewLocation(toLocation, fromLocation);
        }
        
        public MediaStatus Status {
            get { 
                // A missing device media reports MediaStatus.Missing instead of throwing.
                return RealMedia == null ? MediaStatus.Missing : RealMedia.Status;
            }
            set {
                RealMedia.Status = value;
            }
        }

        /// <summary>
        /// Starts with an empty delegate so raising the event needs no null check.
        /// </summary>
        public event EventHandler<MediaStatusEventArgs> StatusChanged = delegate { };
        
        void realMedia_StatusChanged(object sender, MediaStatusEventArgs e) {
            // Re-raises device status changes with this proxy as sender, so subscribers see the
            // proxy rather than the wrapped media.
            StatusChanged(this, e);
        }

        internal IMedia RealMedia {
            get {                
                if (realMedia == null) {                    
                    // lazy-load the underlying real media
                    RealMedia = mediaRepository.RealRepository.GetMedia(mediaRecord.MediaId);
                    // A failed load is logged as a warning and not remembered, so each later read
                    // of RealMedia retries the repository lookup.
                    if (realMedia == null) {
                        string warning = "Failed to lazy-load real device media: " + mediaRecord.MediaId;
                        ErrorLog.Default.WriteWarning(warning);
                    }
                }
                return realMedia; 
            }
            set {
                // Each non-null assignment subscribes to that media's StatusChanged so its events
                // are forwarded through this proxy.
                realMedia = value;
                if (realMedia != null) {
                    realMedia.StatusChanged += realMedia_StatusChanged;
                }
            }
        }

		public void UpdateAlbum(IAlbum album)
		{
			// Album changes are not supported through the proxy.
			throw new NotSupportedException();
		}

        public override string ToString() { 
            // Returns the media id from the record.
            return Id; 
        }
    }
}
