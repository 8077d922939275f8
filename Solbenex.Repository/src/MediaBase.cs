/*
 * Common base for IMedia implementations. Subclasses supply identity, file facts, reading,
 * deletion and location, and this class adds shared behaviour on top. Metadata is fetched through
 * the subclass's MediaMetadata and cached, and the title, album, artist, genre and album-artist
 * accessors read from it, substituting empty strings. The content hash is computed lazily from
 * OpenRead when the media is readable. Setting Status raises StatusChanged only when the value
 * changes, and Save does nothing here.
 */
using System;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.Components.Crypto;

namespace Solbenex.Repository
{
    public abstract class MediaBase : IMedia, IIdHolder
    {
        #region Members

        /// <summary>
        /// Protected so subclasses can reset or preload the cache; Metadata fills it only while it
        /// is null.
        /// </summary>
        protected IMetadata cachedMetadata;

        private string cachedContentHash;
        private MediaStatus status;

        /// <summary>
        /// Initialised with an empty delegate, so raising the event needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<MediaStatusEventArgs> StatusChanged = delegate { };

        #endregion Members

        #region IMedia Members

        public abstract string Id { get; }
        public abstract string FileName { get; }
        public abstract MediaType Type { get; }
        public abstract IMediaRepository MediaRepository { get; }
        public abstract bool Protected { get; }
        public abstract ulong Size { get; }

        public abstract DateTime ModificationDate { get; }
        public abstract DateTime CreationDate { get; }
        public abstract DateTime AddedDate { get; }

        public virtual string Title
        {
            get
            {
                string retVal = String.Empty;

                // Video skips metadata entirely and always falls back to FileName.
                if (Type != MediaType.Video) // Video may not have metadata object
                {
                    IMetadata metadata = Metadata;
                    if (metadata != null)
                    {
                        retVal = metadata.Title;
                    }
                }
                // A null or empty metadata title also falls back to FileName.
                if (!String.IsNullOrEmpty(retVal))
                {
                    return retVal;
                }
                return FileName;
            }
        }

        public abstract bool CanRead { get; }
        public abstract Stream OpenRead();
        public abstract bool CanDelete { get; }
        public abstract void Delete();

        public abstract bool CanLocate { get; }
        public abstract Uri Location { get; }

        public virtual MediaStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                // Assigning the current value does nothing; only a real change fires
                // StatusChanged, which carries the Id and the new status.
                if (status != value)
                {
                    status = value;
                    StatusChanged(this, new MediaStatusEventArgs(Id, value));
                }
            }
        }

        public virtual float DownloadPercentage { get; set; }
        public virtual DateTime MetadataModDate
        {
            get
            {
                // By default the metadata date follows the media's own modification date;
                // FileMedia overrides both accessors to store its own value.
                return ModificationDate;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public abstract Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated);

        public virtual void NewLocation(Uri toLocation, Uri fromLocation)
        {
            throw new System.NotSupportedException();
        }

        #region Metadata

        public IMetadata Metadata
        {
            get
            {
                // A null result from MediaMetadata is not cached, so MediaMetadata is asked again
                // on the next access.
                if (cachedMetadata == null)
                {
                    cachedMetadata = MediaMetadata;
                }
                
                return cachedMetadata;
            }
        }

        protected abstract IMetadata MediaMetadata { get; }

        public virtual string Album
        {
            get
            {
                IMetadata metadata = Metadata;
                // A missing metadata object and a null field both map to an empty string, and
                // Artist, Genre and AlbumArtist follow the same pattern.
                if (metadata == null || metadata.Album == null)
                {
                    return string.Empty;
                }
                return metadata.Album;
            }
        }

        public virtual string Artist
        {
            get
            {
                IMetadata metadata = Metadata;
                if (metadata == null || metadata.Artist == null)
                {
                    return string.Empty;
                }
                return metadata.Artist;
            }
        }

        public virtual string Genre
        {
            get
            {
                IMetadata metadata = Metadata;
                if (metadata == null || metadata.Genre == null)
                {
                    return string.Empty;
                }
                return metadata.Genre;
            }
        }

        public virtual string AlbumArtist
        {
            get
            {
                IMetadata metadata = Metadata;
                if (metadata == null || metadata.AlbumArtist == null)
                {
                    return string.Empty;
                }
                return metadata.AlbumArtist;
            }
        }

        public abstract IAlbum AlbumData { get; }

        #endregion Metadata

        public virtual int PlayCount { get; set; }
        public virtual int SkipCount { get; set; }

        public virtual int Rating { get; set; }

        public virtual int LastPlayPosition { get; set; }

        public virtual DateTime LastPlayDate { get; set; }

        public virtual void Save()
        {
        }

        public virtual bool AllowAutoDelete { get; set; }

        public string ContentHash
        {
            get
            {
                // The hash is computed only when none is cached and the media is readable. A null
                // stream leaves the hash unset, so later reads try again.
                if (String.IsNullOrEmpty(cachedContentHash) && CanRead)
                {
                    using(Stream stream = OpenRead())
                    {
                        if(stream != null)
                            cachedContentHash = Utility.ContentHashCode(stream);
                    }
                }

                return cachedContentHash;
            }
            // A subclass can set a known hash here, and a non-empty value stops the getter from
            // reading the content.
            protected set
            {
                cachedContentHash = value;
            }
        }

        public virtual string ApplicationId { get; set; }

        public int SortIndex { get; set; }

        public abstract void UpdateAlbum(IAlbum album);

#endregion IMedia Members

        #region Object Overrides

        public override string ToString()
        {
            // Returns the Id, so logs and debug output show the identifier rather than the type
            // name.
            return this.Id;
        }

        #endregion Object Overrides
    }
}
