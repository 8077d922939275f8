/*
 * Defines the stored record for one media file: its location, type, size and dates, usage counts
 * such as plays and skips, flags for failed thumbnail and iTunes export work, and links to its
 * thumbnail, import, metadata and album. PodcastEpisode extends it with feed-item fields, and
 * Podcast reads its entry list back by casting each entry to that subclass. Deleted marks a record
 * as removed while keeping it, and WmpImporter does not re-import media whose stored record has it
 * set.
 */
using System;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary
{
    public class MediaData : IMediaData, IBaseData, IDeletableData
    {
        #region Public Interface
        public virtual int Id
        {
            get; set;
        }

        public virtual string Uri
        {
            get; set;
        }

        /// <summary>
        /// WmpImporter fills this with "WMP." followed by a fresh GUID each time it builds a
        /// candidate record.
        /// </summary>
        public virtual string ApplicationId
        {
            get; set;
        }

        public virtual Solbenex.Components.Common.MediaType Type
        {
            get; set;
        }

        public virtual bool Protected
        {
            get; set;
        }

        public virtual long Size
        {
            get; set;
        }

        public virtual DateTime ModificationDate
        {
            get; set;
        }

        public virtual DateTime MetadataModificationDate
        {
            get; set;
        }

        public virtual DateTime AddedDate
        {
            get; set;
        }

        public virtual bool Deleted
        {
            get; set;
        }

        public virtual int PlayCount
        {
            get; set;
        }

        public virtual int SkipCount
        {
            get; set;
        }

        public virtual int Rating
        {
            get; set;
        }

        public virtual int LastPlayPosition
        {
            get; set;
        }

        public virtual DateTime LastPlayDate
        {
            get; set;
        }

        public virtual bool AllowAutoDelete
        {
            get; set;
        }

        public virtual Boolean ThumbnailFailed
        {
            get; set;
        }

        /// <summary>
        /// PlaylistData.ClearAllExceptFailedITunesExports keeps only the entries that have this
        /// flag set.
        /// </summary>
        public virtual Boolean ITunesExportFailed
        {
            get; set;
        }

        public virtual MediaThumbnail Thumbnail
        {
            get; set;
        }

        public virtual ImportData ImportData
        {
            get; set;
        }

        public virtual PLMetadata Metadata
        {
            get; set;
        }

        /// <summary>
        /// Unlike the other links, this one is typed as the interface, so any IAlbumData
        /// implementation can be attached.
        /// </summary>
        public virtual IAlbumData AlbumData
        {
            get; set;
        }
        
        #endregion
    }

    public class PodcastEpisode : MediaData, IPodcastEpisodeData
    {
        #region Public Interface

        public virtual string Title { get; set; }
        public virtual string Synopsis { get; set; }
        public virtual int Duration { get; set; }
        public virtual DateTime PublicationDate { get; set; }
        public virtual string ThumbnailUri { get; set; }
        public virtual string Author { get; set; }
        public virtual String ContentType { get; set; }
        public virtual String SourceUri { get; set; }

        #endregion    
    }
}
