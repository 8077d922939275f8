/*
 * Wraps a stored PlaylistData record as an IPlaylist, exposing its fields and building the list of
 * PLMedia items on demand. Name, Save and Delete write to storage at once, while CollectionType
 * changes only the in-memory record. The media list is cached after its first read and rebuilt
 * from the stored record after Save.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
    public class PLPlaylist : IPlaylist, IIdHolder
    {
        private readonly PlaylistData playlistData;
        protected readonly PlaylistDataAccess playlistDataAccess;
        private readonly PlaylistThumbnailAccess thumbnailAccess;
        protected IList<IMedia> mediaList;
        private readonly PersistentLibraryRepository persistentLibraryRepository;

        internal PLPlaylist(PlaylistData playlistData, PlaylistDataAccess playlistDataAccess, PlaylistThumbnailAccess thumbnailAccess, PersistentLibraryRepository persistentLibraryRepository)
        {
            this.playlistData = playlistData;
            this.playlistDataAccess = playlistDataAccess;
            this.thumbnailAccess = thumbnailAccess;
            this.persistentLibraryRepository = persistentLibraryRepository;
        }

        /// <summary>
        /// The playlist Id is the record's ImportId.
        /// </summary>
        public virtual string Id
        {
            get
            {
                return playlistData.ImportId;
            }
        }

        public string Name
        {
            get { return playlistData.Name; }
            // Renaming saves immediately and stamps ModifiedDate with local time.
            set
            {
                playlistData.Name = value;
                playlistData.ModifiedDate = DateTime.Now;
                playlistDataAccess.SaveOrUpdate(playlistData);
            }
        }

        public DateTime CreatedDate
        {
            get { return playlistData.CreatedDate; }
        }

        public DateTime ModifiedDate
        {
            get { return playlistData.ModifiedDate; }
        }

        public virtual MediaCollectionType CollectionType
        {
            get { return (MediaCollectionType) playlistData.CollectionType; }
            // Only the in-memory record changes; it reaches storage on the next Name change or
            // Save.
            set { playlistData.CollectionType = (int) value; }
        }

        public virtual string Signature
        {
            get { return Name; }
        }

        internal IPlaylistData PlaylistData
        {
            get { return playlistData; }
        }

        public bool IsImported
        {
            get
            {
                // Both checks are case-insensitive, invariant-culture prefix tests on ImportId, so
                // ImportId must be non-null.
                return IsITunesPlaylist || IsWmpPlaylist;
            }
        }

        public bool IsITunesPlaylist
        {
            get
            {
                return playlistData.ImportId.StartsWith("itunes", true, CultureInfo.InvariantCulture);
            }
        }

        public bool IsWmpPlaylist
        {
            get
            {
                return playlistData.ImportId.StartsWith("wmp", true, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The foreach casts each item to PLMedia, so a list set to other IMedia implementations
        /// throws InvalidCastException here. Clearing mediaList makes the next read of Media
        /// rebuild it from the list just saved.
        /// </summary>
        public virtual void Save()
        {
            IList<MediaData> mediaDataList = new List<MediaData>();
            foreach (PLMedia media in Media)
            {
                mediaDataList.Add(media.MediaData);   
            }
            mediaList = null;
            playlistData.MediaDataList = mediaDataList;
            playlistData.ModifiedDate = DateTime.Now;
            playlistDataAccess.SaveOrUpdate(playlistData);
        }

        public void Delete()
        {
            // delete the thumbnail
            thumbnailAccess.Delete(playlistData);
            playlistDataAccess.Delete(playlistData);
        }

        /// <summary>
        /// Built lazily from playlistData.MediaDataList, with one new PLMedia per entry. The setter
        /// replaces only the cache, and nothing is stored until Save.
        /// </summary>
        public IList<IMedia> Media
        {
            get
            {
                if(mediaList == null)
                {
                    mediaList = new List<IMedia>(playlistData.MediaDataList.Count);
                    foreach (MediaData mediaData in playlistData.MediaDataList)
                    {
                        mediaList.Add(new PLMedia(mediaData, persistentLibraryRepository));
                    }
                }
                return mediaList;
            }
            set { mediaList = value; } 
        }

        public virtual Thumbnail GetThumbnail(ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
            // Every playlist gets the same bundled image; the callback is not used.
            return new Thumbnail(Properties.Resources.playlist_normal, ThumbnailSharing.WeakShared, true);
        }

        public void SetThumbnail(Thumbnail t)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Items with a PlayCount of zero or less count as unplayed.
        /// </summary>
        public virtual int UnplayedMediaCount
        {
            get
            {
                int unplayedCount = 0;
                foreach (IMedia media in Media)
                {
                    if (media.PlayCount <= 0)
                    {
                        unplayedCount++;
                    }
                }
                return unplayedCount;
            }
        }
    }
}
