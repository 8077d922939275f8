/*
 * An in-memory playlist: the constructor stores id, name, media list and collection type, and Save
 * and Delete do nothing, so no state is persisted. The only state beyond the properties is an
 * optional thumbnail. SetThumbnail stores it and GetThumbnail hands out a clone of it.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Repository
{
    public class BasicPlaylist : IPlaylist, IIdHolder
    {
        private Thumbnail thumbnail;

        public BasicPlaylist(string id, string name, MediaCollectionType type, IList<IMedia> media)
        {
            Id = id;
            Name = name;
            Media = media;
            CollectionType = type;
        }

        #region IPlaylist Members

        public string Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            set;
        }

        public IList<IMedia> Media
        {
            get;
            set;
        }

        public DateTime CreatedDate
        {
            get;
            set;
        }

        public DateTime ModifiedDate
        {
            get;
            set;
        }

        public MediaCollectionType CollectionType
        {
            get;
            set;
        }

        /// <summary>
        /// Virtual so that a subclass can key the playlist on something other than its name;
        /// BasicPodcast returns its Url here.
        /// </summary>
        public virtual string Signature
        {
            get { return Name; }
        }

        public void Save() { }

        public void Delete() { }

        /// <summary>
        /// Returns a clone rather than the stored instance, so callers cannot change the held
        /// thumbnail. The thumbnailUpdated callback is not used, and null comes back when no
        /// thumbnail was set.
        /// </summary>
        public Thumbnail GetThumbnail(ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
            if (thumbnail == null)
            {
                return null;
            }
            else
            {
                return (Thumbnail)thumbnail.Clone();
            }
        }

        public void SetThumbnail(Thumbnail t)
        {
            thumbnail = t;
        }

        public int UnplayedMediaCount { get { return 0; } }

        public override string ToString()
        {
            // Id is set only in the constructor, so this string stays fixed for the object's life.
            return Id;
        }

        #endregion
    }
}
