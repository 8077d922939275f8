/*
 * Specialises the playlist proxy for podcasts: Id comes from the record's Signature, Signature
 * from the lower-cased feed Url, and the collection type is pinned to podcast. Save writes the
 * thumbnail as PNG files in the device thumbnail folder, once under a signature-based name for the
 * collection and once under a fresh Guid shared by the music items, around a base playlist save
 * that skips the playlist file. Delete removes the thumbnail file and record before the collection
 * record. Subscription and update members throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Solbenex.Components.Device;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceUtilities;
using Solbenex.PersistentMediaLibrary;

using NHibernate;
using NHibernate.Criterion;

namespace Solbenex.Repository {
    
    /// Designed to wrap a Podcast and be cheaply recreated if necessary
    /// Not thread-safe.
    class ProxyPodcast : ProxyPlaylist, IPodcast {

        public ProxyPodcast(
                   ProxyMediaRepository proxyMediaRepository, 
                   MediaCollectionRecord mediaCollectionRecord) : base(proxyMediaRepository, mediaCollectionRecord) {
            // Forces the record's type to podcast at construction, so the base Save skips its
            // path-based record matching for it.
            mediaCollectionRecord.MediaCollectionType = MediaCollectionType.podcast;
        }

        public override string Id {
            get { 
                // Id is the record's Signature rather than a path, and no empty check is made.
                return mediaCollectionRecord.Signature;
            }
        }

        public override string Signature {
            get { 
                return Url.ToLower();
            }
        }

        public override MediaCollectionType CollectionType {

            get {
                return MediaCollectionType.podcast;
            }
            // The setter ignores its value, so the type stays podcast.
            set {
                // no-op
            }
        }

        public override void Delete() {    

            // Unlike the base Delete, no lock is taken and no real playlist is looked up; only the
            // thumbnail and collection records are removed, in one transaction.
            proxyMediaRepository.Transact(delegate(ISession session) {    
    
                // manually delete any thumbnails before deleting the podcast record itself.
                if (mediaCollectionRecord.Thumbnail != null) {
                    // Only a device repository has sync storage to delete the file from; otherwise
                    // just the thumbnail record is removed.
                    DeviceRepository deviceRepository = proxyMediaRepository.RealRepository as DeviceRepository;
                    if(deviceRepository != null)
                    {
                    	IFile thumbFile = DevicePath.GetFile(deviceRepository.SyncStorage.RootFolder, mediaCollectionRecord.Thumbnail.Location);
		                if (thumbFile != null) {
		                    // delete thumbnail file from device
		                    try {
		                        thumbFile.Delete();
		                    } catch(Exception exc) {
		                        // A failed file delete is logged and the record deletion still
		                        // goes ahead.
		                        ErrorLog.Default.WriteError(exc, "thumbnail file = " + thumbFile.FullPath);
		                    }
		                }
                    }
                    
                    // delete thumbnail record from repo                
                    session.Delete(mediaCollectionRecord.Thumbnail);
                }
    
                // Don't delete from podcast db here - subscriptionmanager should do that (it has provider info as well)                       
                session.Delete(mediaCollectionRecord);                        
            });
        }

		/// <summary>
		/// Assigned only by SetThumbnail; Save serialises it to the device.
		/// </summary>
		Thumbnail thumbnail;
		
        public override Thumbnail GetThumbnail(ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
        	if(thumbnail == null)
        	{
        		return null;
        	}
        	// Hands out a clone rather than the stored instance.
        	return (Thumbnail)thumbnail.Clone();
        }
        
        public override void SetThumbnail(Thumbnail t) {
        	thumbnail = t;
        }
        
        private string SerializeThumbnail(bool useNewGuidForName) {
        	// Default thumbnails are not written, and the null result makes Save skip the
        	// thumbnail records.
        	if(thumbnail == null || thumbnail.IsDefault)
        	{
        		return null;
        	}
            
        	string thumbnailFilePath = null;         
            try {         
                IFolder thumbnailFolder = GetThumbnailFolder();
                if (thumbnailFolder != null) {                    
                    // The collection's file reuses a name derived from the signature on each save,
                    // while item thumbnails get a new Guid name on every call.
                    string thumbnailFile = useNewGuidForName ? Guid.NewGuid().ToString() : GetThumbnailFileName();
                    byte[] thumbnailBytes = thumbnail.GetBytes(System.Drawing.Imaging.ImageFormat.Png);    
                    using(Stream thumbnailStream = thumbnailFolder.CreateFile(thumbnailFile, thumbnailBytes.Length, FileFormat.binary)) {            
                        thumbnailStream.Write(thumbnailBytes, 0, thumbnailBytes.Length);                       
                    }
                    // The path is relative to the device root: folder "/Thumbs" and file "abc"
                    // give "Thumbs/abc" once the leading slash is stripped.
                    thumbnailFilePath = thumbnailFolder.FullPath + "/" + thumbnailFile;
                    // strip out leading slash
                    if (thumbnailFilePath.StartsWith("/")) {
                        thumbnailFilePath = thumbnailFilePath.Substring(1);
                    }
                }
            } catch(Exception exc) {
                // Any failure is logged and null returned, so Save leaves the thumbnail records
                // untouched.
                ErrorLog.Default.WriteError(exc, "SerializeThumbnail");
            }
            return thumbnailFilePath;
        }
        
        private IFolder GetThumbnailFolder() {
            IFolder thumbnailFolder = null;
            try {
                DeviceRepository deviceRepo = proxyMediaRepository.RealRepository as DeviceRepository;
                if (deviceRepo != null) {
                    thumbnailFolder = deviceRepo.GetThumbnailFolder();
                }
            } catch (Exception) {}
            return thumbnailFolder;
        }
        
        private string GetThumbnailFileName() {
            string thumbnailFile = this.mediaCollectionRecord.Signature;
            
            DeviceRepository deviceRepo = proxyMediaRepository.RealRepository as DeviceRepository;
            if (deviceRepo != null ) {
                // The signature becomes the file name after the device repository strips
                // characters it considers invalid in paths.
                thumbnailFile = deviceRepo.StripInvalidPathChars(thumbnailFile);
            }
            
            return thumbnailFile;
        }
        
        public string Description {
                 get { 
                     return mediaCollectionRecord.Description;
                 }
                 set {
                     mediaCollectionRecord.Description = value;
                 }
        }


        public DateTime LastUpdate {
                          get { 
                              return mediaCollectionRecord.LastUpdate;
                          }
                          set {
                              mediaCollectionRecord.LastUpdate = value;
                          }
        }
        
        public System.Drawing.Image DownloadThumbnail() {
             throw new NotSupportedException();
        }

        public string Author {
                       get { 
                           return mediaCollectionRecord.Author;
                       }
                       set {
                           mediaCollectionRecord.Author = value;
                       }
        }

        public string Language {
                         get { 
                             return mediaCollectionRecord.Language;
                         }
                         set {
                             mediaCollectionRecord.Language = value;
                         }
        }

        public string Homepage {
                           get { 
                               return mediaCollectionRecord.Homepage;
                           }
                           set {
                               mediaCollectionRecord.Homepage = value;
                           }
        }
        
        public ISubscriptionPreference SubscriptionPreference {
            get {
                throw new NotSupportedException();
            }
        }
        
        public void AcceptUpdate(IPodcastUpdater updater) {
            throw new NotSupportedException();
        }
        
        public void Update(bool saveMetadata, IList<PodcastEpisode> episodes2add, IList<PodcastEpisode> episodes2remove) {
            throw new NotSupportedException();
        }
        
        public string Url {
                    get { 
                        return mediaCollectionRecord.Url;
                    }
                    set {
                        mediaCollectionRecord.Url = value;
                    }
        }

        /// <summary>
        /// The collection record is always saved; thumbnail files and records are written only
        /// when a thumbnail has been set.
        /// </summary>
        public override void Save() {
        	proxyMediaRepository.Transact(delegate(ISession session) {
                if(thumbnail != null)
                {
                // The collection thumbnail is written first; its record is created on the first
                // successful save and reused afterwards.
                string thumbPath = SerializeThumbnail(false);
                    if(thumbPath != null)
                    {
	                    if(mediaCollectionRecord.Thumbnail == null)
	                    {
    	            		mediaCollectionRecord.Thumbnail = new MediaCollectionThumbnailRecord();
	                    }
	            		mediaCollectionRecord.Thumbnail.Location = thumbPath;
    	            	session.SaveOrUpdate(mediaCollectionRecord.Thumbnail);
                    }
                }
                    
                	// The base save runs in the same session with saveFileBacking false, so no
                	// playlist file is created or written for a podcast.
                	Save(session, false);
                    
                if(thumbnail != null)
                {
                // Items get a separate copy of the image under a new Guid name, written after the
                // base save has filled Items with session-bound records.
                string itemThumbPath = SerializeThumbnail(true);
	                    if(itemThumbPath != null && mediaCollectionRecord.Items != null && mediaCollectionRecord.Items.Count > 0)
	                    {
	                        MediaThumbnailRecord thumbnail = new MediaThumbnailRecord();
		            		thumbnail.Location = itemThumbPath;
	                        // The modification time is normalised the same way as MetadataModDate.
	                        thumbnail.ModificationDate = DateTimeUtility.NormalizeResolution(DateTime.Now);
	                        thumbnail.Type = (int)MediaType.podcast;
	                        session.SaveOrUpdate(thumbnail);
	                        
                           	foreach (MediaRecord mediaRecord in mediaCollectionRecord.Items) {
	                            // Only items typed as music get the shared thumbnail record; other
	                            // items keep what they had.
	                            if (mediaRecord.Type == MediaType.music) {
	                                mediaRecord.Thumbnail = thumbnail;
	                                session.SaveOrUpdate(mediaRecord);
	                            }
	                        }
	                    }
	                }
            });
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        public IEnumerator<IPodcastMedia> GetEnumerator() {
            List<IPodcastMedia> episodes = new List<IPodcastMedia>();
            // Reads Media, which loads and caches the item list on first use.
            IList<IMedia> itemsToLookAt = Media;
            foreach (IMedia media in itemsToLookAt) {
                // Items that are not IPodcastMedia are added as null entries rather than skipped,
                // so the count matches Media.
                episodes.Add(media as IPodcastMedia);
            }
            return episodes.GetEnumerator();
        }
        
        public int CompareTo(IPodcast obj) {
            // Equal ids compare as 0; otherwise order is by CreatedDate, then by Name on a tie, so
            // two podcasts created at the same time sort alphabetically.
            if (this.Id == obj.Id) { 
                return 0;        
            }
            int dateComparison = CreatedDate.CompareTo(obj.CreatedDate);
            if (dateComparison == 0) {
                return Name.CompareTo(obj.Name);
            }
            return dateComparison;
        }
    }
}
