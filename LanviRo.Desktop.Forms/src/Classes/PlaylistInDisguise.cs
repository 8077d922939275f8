/*
 * Wraps an IPlaylist so it can be handled as an IMedia item of type Playlist, next to ordinary
 * media. Title, FileName and Signature all return the playlist name. Podcast values come from the
 * playlist when it is an IPodcast, and Status is worked out from the playlist's own media. Most
 * file, playback and statistics members throw NotSupportedException, and CanRead, CanDelete and
 * CanLocate return false to match. The IPlaylist members forward reads to the wrapped playlist and
 * reject writes.
 */
using System;
using System.Collections.Generic;
using Solbenex.Repository;
using Solbenex.Components.Common;
using System.IO;

namespace LanviRo.Desktop.Classes
{
    public sealed class PlaylistInDisguise : IMedia, IPlaylist, IIdHolder
    {
        event EventHandler<MediaStatusEventArgs> statusChanged = delegate { };
        /// <summary>
        /// The wrapped playlist, set once in the constructor; every forwarding member reads through
        /// it.
        /// </summary>
        internal IPlaylist Playlist { get; private set; }

        public PlaylistInDisguise(IPlaylist playlist)
        {
            this.Playlist = playlist;
        }

        #region IMedia Members

        public string Title
        {
            get { return Playlist.Name; }
        }

        public string FileName
        {
            get { return Playlist.Name; }
        }

        public MediaType Type
        {
            get { return MediaType.Playlist; }
        }

        public IMediaRepository MediaRepository
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public bool Protected
        {
            get { return true; }
        }

        public MediaStatus Status
        {
            // Returns Downloading as soon as any contained item is Downloading or Updating. For
            // example, three items with one Updating give Downloading. An empty playlist, or one
            // whose items are all in other states, gives Normal. Each read enumerates Media until
            // the first busy item.
            get
            {
                foreach (IMedia media in this.Media)
                {
                    if (media.Status == MediaStatus.Downloading || media.Status == MediaStatus.Updating )
                        return MediaStatus.Downloading;
                }

                return MediaStatus.Normal;
            }
            set
            {
                // The status is worked out from the contents, so it cannot be assigned.
                throw new NotSupportedException();
            }
        }

        public event EventHandler<MediaStatusEventArgs> StatusChanged
        {
            add { statusChanged += value; }
            remove { statusChanged -= value; }
        }

        public float DownloadPercentage
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public ulong Size
        {
            get { throw new NotSupportedException(); }
        }

        public DateTime ModificationDate
        {
            // Only podcasts carry an update time. Other playlists report DateTime.MinValue, and
            // MetadataModDate returns the same value.
            get
            {
                if (!(this.Playlist is IPodcast))
                    return DateTime.MinValue;

                return ((IPodcast)Playlist).LastUpdate;
            }
        }

        public DateTime MetadataModDate
        {
            get { return this.ModificationDate; }
        }

        public DateTime CreationDate
        {
            get { throw new NotSupportedException(); }
        }

        public DateTime AddedDate
        {
            get { throw new NotSupportedException(); }
        }

        public string Signature
        {
            // Because the signature is the name, two playlists with the same name share a
            // signature.
            get { return Playlist.Name; }
        }

        public bool CanRead
        {
            get { return false; }
        }

        public Stream OpenRead()
        {
            throw new NotSupportedException();
        }

        public bool CanDelete
        {
            get { return false; }
        }

        public void Delete()
        {
            throw new NotSupportedException();
        }

        public bool CanLocate
        {
            get { return false; }
        }

        public Uri Location
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public void NewLocation(Uri toLocation, Uri fromLocation)
        {
            throw new NotSupportedException();
        }

        public IMetadata Metadata
        {
            get { throw new NotImplementedException(); }
        }

        public string Album
        {
            get { return String.Empty; }
        }

        public string Artist
        {
            get
            {
                // A podcast's author serves as the artist; other playlists have an empty artist.
                if (!(this.Playlist is IPodcast))
                    return String.Empty;

                return ((IPodcast)Playlist).Author;

            }
        }

        public string Genre
        {
            get { return String.Empty; }
        }

        public string AlbumArtist
        {
            get
            {

                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Adapts the callback type. The playlist reports (thumbnail, playlist), and the wrapper
        /// calls the caller's callback with (thumbnail, this). The caller therefore gets back the
        /// IMedia object it asked about rather than the inner playlist.
        /// </summary>
        public Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated) {
            return Playlist.GetThumbnail(delegate(Thumbnail thumbnail, IPlaylist pl) { thumbnailUpdated(thumbnail, this); });
        }

        public void SetThumbnail(Thumbnail t)
        {
            Playlist.SetThumbnail(t);
        }

        public string ContentHash
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string ApplicationId
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int SortIndex
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int PlayCount
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int SkipCount
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int Rating
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int LastPlayPosition
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public DateTime LastPlayDate
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public bool AllowAutoDelete
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string Id
        {
            // Casts the wrapped playlist to IIdHolder, so the wrapper has the playlist's own Id. A
            // playlist that does not implement IIdHolder fails here with InvalidCastException.
            get { return ((IIdHolder)this.Playlist).Id; }
        }

        #endregion

        #region IPlaylist Members

        /// <summary>
        /// These members are explicit implementations, so they can be reached only through an
        /// IPlaylist reference; on the wrapper itself the name is exposed as Title.
        /// </summary>
        string IPlaylist.Name
        {
            get { return this.Playlist.Name; }
            set { throw new NotSupportedException(); }
        }

        DateTime IPlaylist.CreatedDate
        {
            get { return this.Playlist.CreatedDate; }
        }

        DateTime IPlaylist.ModifiedDate
        {
            get { return this.Playlist.ModifiedDate; }
        }

        MediaCollectionType IPlaylist.CollectionType
        {
            get { return this.Playlist.CollectionType; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Status and IPlaylist callers both read this list. The getter returns whatever the
        /// wrapped playlist returns, and assignment is rejected.
        /// </summary>
        public IList<IMedia> Media
        {
            get { return this.Playlist.Media; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// This overload passes the callback straight through, so unlike the IMedia overload it is
        /// called with the inner playlist.
        /// </summary>
        public Thumbnail GetThumbnail(ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
            return this.Playlist.GetThumbnail(thumbnailUpdated);
        }

        public int UnplayedMediaCount { get { return this.Playlist.UnplayedMediaCount; } }

        #endregion

        //IMedia object's Save method does not do anything
        public void Save() { }

        public IAlbum AlbumData
        {
            get { throw new NotSupportedException(); }
        }

        public void UpdateAlbum(IAlbum album)
        {
            throw new NotSupportedException();
        }
    }
}
