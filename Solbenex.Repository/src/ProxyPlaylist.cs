using System;
using System.Collections.Generic;
using Solbenex.Components.Device;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceUtilities;
using Solbenex.PersistentMediaLibrary;

using NHibernate;
using NHibernate.Criterion;

namespace Solbenex.Repository {
    /// Designed to wrap real Playlist but be cheaply recreated if necessary.
    /// Not thread-safe.
    class ProxyPlaylist : IPlaylist {

        /// <summary>
        /// The repository outlives this proxy and keeps a reference to it through the
        /// PlaylistModified subscription made in the constructor.
        /// </summary>
        protected readonly ProxyMediaRepository proxyMediaRepository;
        protected MediaCollectionRecord mediaCollectionRecord;
        protected List<IMedia> mediaItems;

        public ProxyPlaylist(
                ProxyMediaRepository proxyMediaRepository, 
                MediaCollectionRecord mediaCollectionRecord)
        {
            this.proxyMediaRepository = proxyMediaRepository;
            this.mediaCollectionRecord = mediaCollectionRecord;
			// Every proxy subscribes, so each one receives every modification event and filters by
			// Id in the handler.
			proxyMediaRepository.PlaylistModified += proxyMediaRepository_PlaylistModified;
        }

        internal MediaCollectionRecord Record {
            get { 
                return mediaCollectionRecord; 
            }
            set {
                mediaCollectionRecord = value;
                // A new record may hold a different Items list, so the cached media list is
                // dropped and rebuilt on the next read of Media.
                mediaItems = null; // invalidate cached mediaItems
            }
        }

        internal void ClearCache() {
            mediaItems = null;
        }

        public virtual string Id {

            get {
                // Id requires a saved path; a playlist not yet written to the device has none and
                // cannot be identified.
                if (String.IsNullOrEmpty(mediaCollectionRecord.Path)) {
                    throw new Exception();
                }
                return GetMediaCollectionId(mediaCollectionRecord);
            }
        }

        /// <summary>
        /// Normalizes a stored path by dropping one leading slash, e.g. "/Playlists/a.pl" becomes
        /// "Playlists/a.pl". The result matches the id form used by the real repository.
        /// </summary>
        public static string GetMediaCollectionId(MediaCollectionRecord record)
        {
            if (!string.IsNullOrEmpty(record.Path) && record.Path.StartsWith("/")) {
                return record.Path.Substring(1);
            }
            return record.Path; // may be null
        }

        public string Name {
            get {
                return mediaCollectionRecord.Name;
            }
            set {
                mediaCollectionRecord.Name = value;
            }
        }

        public DateTime CreatedDate {
            get {
                return mediaCollectionRecord.ImportDate;
            }
        }

        public DateTime ModifiedDate {
            get {
                return mediaCollectionRecord.ModificationDate;
            }
        }

        public virtual MediaCollectionType CollectionType {
            get {
                return mediaCollectionRecord.MediaCollectionType;
            }
            set {
                mediaCollectionRecord.MediaCollectionType = value;
            }
        }

        public virtual string Signature {
            get { return Name; }
        }

        public virtual void Delete() {

            // The database row is deleted first, then the file on the device. If the record has no
            // path, only the row is removed.
            lock(this) {
                // first remove the mediacollection record from the db
                proxyMediaRepository.Transact(delegate(ISession session) {    
                    session.Delete(mediaCollectionRecord);        
                });

                IPlaylist realPlaylist = GetRealPlaylist();
                if (realPlaylist != null) {
                    realPlaylist.Delete();
                }
            }
        }

        /// <summary>
        /// The getter returns the cached list itself, not a copy. Save enumerates this list, so it
        /// must have been loaded or set before saving.
        /// </summary>
        public IList<IMedia> Media {
            get {
                // lazy-load optimization - cache mediaItems in memory
                lock(this) {
                    if (mediaItems == null) {
                        CacheMediaItems();
                    }
                    return mediaItems;
                }
            }
            set {
                lock(this) {
                    // The setter copies the passed sequence, so later changes to the caller's list
                    // do not reach this playlist.
                    mediaItems = new List<IMedia>(value);    
                }
            }
        }

        public virtual Thumbnail GetThumbnail(ThumbnailUpdated<IPlaylist> thumbnailUpdated) {
            return null;
        }

        public virtual void SetThumbnail(Thumbnail t) {
        }

        public int UnplayedMediaCount {
            get { 
                return 0;
            }
        }

        /// <summary>
        /// Saves both the database record and the playlist file on the device inside one
        /// transaction.
        /// </summary>
        public virtual void Save() {

            proxyMediaRepository.Transact(delegate(ISession session) {    
                Save(session, true);
            });
        }

        /// <summary>
        /// When saveFileBacking is false, realPlaylist stays null. The record-matching branch below
        /// dereferences realPlaylist.Id, so that path is only reached with a non-podcast record
        /// that has an Id.
        /// </summary>
        protected virtual void Save(ISession session, bool saveFileBacking) {

            using (new TimeLogger("SYNC - ProxyPlaylist.Save")) {
                lock(this) {
                    // can be null if we couldn't save the .pl file for some reason (eg read-only dir)
                    IPlaylist realPlaylist = null;
                    // don't save real playlist if this is forced through polyvalent cache
                    // this happens when it's caching the remote list by podcast url
                    if(saveFileBacking)
                    {
                        // save playlist before setting collection to devicerepository so devicerepository.GetPlaylist is called for idle media fetches
                        realPlaylist = GetRealPlaylist() ?? proxyMediaRepository.RealRepository.CreatePlaylist(mediaCollectionRecord.Name, mediaCollectionRecord.MediaCollectionType);
                    }

                    // attempt to match up to a pre-existing record for this file    
                    if (mediaCollectionRecord.Id == 0 && mediaCollectionRecord.MediaCollectionType != MediaCollectionType.podcast) {    
    
                        // attempt to locate existing MediaCollectionRecord for this smart playlist file            
                        MediaCollectionRecord oldMediaCollectionRecord = proxyMediaRepository.Database.GetByMediaCollectionPath<MediaCollectionRecord>(session, realPlaylist.Id);

                        // can't find it by exact full path, trying again using the path relative to device/repo root
                        if (oldMediaCollectionRecord == null) {
                            string trimmedPath = realPlaylist.Id.TrimStart('/');
                            oldMediaCollectionRecord = proxyMediaRepository.Database.GetByMediaCollectionPath<MediaCollectionRecord>(session, trimmedPath);
                        }       
           
                        if (oldMediaCollectionRecord != null) {
                            mediaCollectionRecord = oldMediaCollectionRecord;
                        }
                    }
    
                    // A record loaded in an earlier session is replaced by the instance bound to
                    // this session. Only the name is carried over from the detached copy.
                    if (mediaCollectionRecord.Id != 0) {
                        // force NHibernate the association this MediaCollectionRecord with the session.
                        MediaCollectionRecord newMediaCollectionRecord = proxyMediaRepository.Database.GetByRecordId<MediaCollectionRecord>(session, mediaCollectionRecord.Id);
                        newMediaCollectionRecord.Name = mediaCollectionRecord.Name;
                        mediaCollectionRecord = newMediaCollectionRecord;
                    }

                    // so that we can set up the real playlist's media list
                    List<IMedia> realMediaItems = new List<IMedia>();

                    // create a new MediaCollectionRecord by removing this playlist's MediaRecord items list and inserting one of type PlaylistRecord
                    List<MediaRecord> mediaRecords = new List<MediaRecord>();
                    // Every item is cast to ProxyMedia, so the cached list must contain only
                    // proxies.
                    foreach (ProxyMedia p in mediaItems) {    
                        // get the real IMedia for this MediaRecord
                        if(saveFileBacking)
                        {
                            IMedia media = proxyMediaRepository.RealRepository.GetMedia(p.Record.MediaId);
	                
                            // add this real media to the real playlist's media list
                            if (media != null) {
                                realMediaItems.Add(media);
                            }
                        }
                
                        // get the MediaRecord instance bound to this session in NHibernate
                        MediaRecord mediaRecord = proxyMediaRepository.Database.GetByRecordId<MediaRecord>(session, p.Record.Id);
                        // Media whose row no longer exists is left out of the collection, and
                        // media the real repository cannot find is left out of the file. The two
                        // lists can therefore differ.
                        if (mediaRecord != null) {
                            mediaRecords.Add(mediaRecord);
                        }
                    }
                    // write to underlying playlist file
                    if (realPlaylist != null) {
                        try {    
                            realPlaylist.Media = realMediaItems; 
                            realPlaylist.Save();
                        } catch (Exception exc) {
                            // If the file cannot be written, the error is logged and the database
                            // save still continues.
                            ErrorLog.Default.WriteError(exc, "");
                        }
                    }

                    mediaCollectionRecord.Items = mediaRecords;
            
                    if (realPlaylist != null) {    
                        // The path is set only for new records or records that have no path yet.
                        // It is stored lower-cased through ProxyDatabase.ToLowerASCII.
                        if (mediaCollectionRecord.Id == 0 || String.IsNullOrEmpty(mediaCollectionRecord.Path)) {
                            mediaCollectionRecord.Path = ProxyDatabase.ToLowerASCII(realPlaylist.Id);
                        }    
                    }
            
                    mediaCollectionRecord.ModificationDate = DateTime.Now;
                    // non-eager save - this is important
                    // since ProxyPlaylist and ProxyPodcast use non-eager update to *append* MediaRecords and MediaThumbnailRecords also reference a MediaCollectionRecord
                    session.SaveOrUpdate(mediaCollectionRecord);                
                }
            }
        }
        
		// This is a work-around to avoid that the device loads the old MediaRecords
		// from the MRU cache - only loads them from the DB/SQL
		void proxyMediaRepository_PlaylistModified (IPlaylist playlist) {
			// The handler locks this object, the same lock that Media and Save take, so the list
			// is never rebuilt while another caller is reading or saving it.
			lock(this) {
                if (playlist.Id == GetMediaCollectionId(mediaCollectionRecord)) {
                	CacheMediaItems();
				}
			}
		}

        /// <summary>
        /// The list is rebuilt from the record's Items. Null entries, and ids that the repository
        /// cannot resolve, are skipped silently.
        /// </summary>
        private void CacheMediaItems() {
            mediaItems = new List<IMedia>();
            foreach (MediaRecord mediaRecord in mediaCollectionRecord.Items) {
                if (mediaRecord != null) {
                    IMedia mediaItem = proxyMediaRepository.GetMedia(mediaRecord.MediaId);
                    if (mediaItem != null) {
                        mediaItems.Add(mediaItem);      
               		}
                }
            }
        }

        private IPlaylist GetRealPlaylist() {
            IPlaylist realPlaylist = null;
            // could have deleted an unsaved playlist (ie, just pressed 'add playlist', but didn't save it)
            if (!String.IsNullOrEmpty(mediaCollectionRecord.Path)) {                                            
                realPlaylist = proxyMediaRepository.RealRepository.GetPlaylist(GetMediaCollectionId(mediaCollectionRecord));
            }
            return realPlaylist;
        }

        ///<summary>
        /// Force a NHibernate session to merge our detahced MediaCollectionRecord (already second-level cached)
        /// into the current session, which loads the existing PlayListRecord into the session.
        /// If it already exists within the session (or loaded from second level cache), it
        /// gets reattached.  If it does not exist in the session (or second-level cache), it gets
        /// read from the db and attached (does *not* create a new instance).
        ///
        ///    From the NHibernate docs:
        ///
        ///    "Merge() copies the state of the given object onto the persistent object with the same identifier. 
        ///    If there is no persistent instance currently associated with the session, it will first load one 
        ///    from the database, or create a new persistent instance if there is no suitable row in the database."
        /// </summary>       
        protected void AttachRecord(ISession session) {
            // Merge returns the session-bound instance; the field must be replaced with that
            // result because the argument itself stays detached.
            mediaCollectionRecord = session.Merge<MediaCollectionRecord>(mediaCollectionRecord);   
        }

        public override string ToString() { return Id; }
    }
}
