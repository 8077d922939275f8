/*
 * Adapts an iPod playlist to IPlaylist. The constructor copies the playlist's tracks into a list
 * of iPodMedia. Renaming, replacing tracks and deleting act on the playlist object, and only Save
 * or Delete write changes to the iPod via SaveChanges.
 */
using System;
using System.Collections.Generic;

using Solbenex.Components.Common;
using SharePodLib;
using SharePodLib.Parsers.iTunesDB;

namespace Solbenex.Repository
{
    class iPodPlaylist : Solbenex.Repository.IPlaylist, IIdHolder
    {
        private readonly IPod iPod;
        private readonly Playlist playlist;

        /// <summary>
        /// Filled once in the constructor; the Media getter returns this list.
        /// </summary>
        private readonly List<IMedia> mediaItems = new List<IMedia>();

        public iPodPlaylist( IPod iPod, Playlist playlist, IMediaRepository mediaRepository )
        {
            this.iPod = iPod;
            this.playlist = playlist;

            foreach( Track track in playlist.Tracks )
            {
                mediaItems.Add( new iPodMedia( iPod, track, mediaRepository ) );
            }
        }

        public string Id
        {
            get
            {
                return playlist.Id.ToString();
            }
        }

        public string Name
        {
            get
            {
                return playlist.Name;
            }
            set
            {
                playlist.Name = value;
            }
        }

        public DateTime CreatedDate
        {
            get;
            private set;
        }

        public DateTime ModifiedDate
        {
            get;
            private set;
        }

        public MediaCollectionType CollectionType
        {
            get;
            set;
        }

        public string Signature
        {
            // The signature is just the playlist name, so two playlists with the same name share a
            // signature.
            get { return Name; }
        }

        public IList<IMedia> Media
        {
            get
            {
                return mediaItems;
            }
            set
            {
                // All tracks are removed before the new ones are checked, so a non-iPod item
                // part-way through throws with the playlist holding only the items added before
                // it.
                playlist.RemoveAllItems();

                foreach( IMedia media in value )
                {
                    iPodMedia iPodMedia = media as iPodMedia;
                    if( iPodMedia == null )
                        throw new Exception();

                    playlist.AddTrack( iPodMedia.Track );
                }
            }
        }

        public void Save()
        {
            iPod.SaveChanges();
        }

        public void Delete()
        {
            // The playlist is removed and the device database is saved at once, without a separate
            // Save call.
            iPod.Playlists.Remove( playlist, false );
            iPod.SaveChanges();
        }

        public Thumbnail GetThumbnail( ThumbnailUpdated<IPlaylist> thumbnailUpdated )
        {
            throw new NotSupportedException();
        }

        public void SetThumbnail( Thumbnail t )
        {
            throw new NotSupportedException();
        }

        public int UnplayedMediaCount
        {
            get { throw new NotSupportedException(); }
        }
    }
}
