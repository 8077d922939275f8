/*
 * Holds a playlist record and its ordered list of MediaData entries, plus import bookkeeping
 * (ImportId, Imported, ImportedDate) that WmpImporter reads and writes when it refreshes a
 * playlist. The list is created lazily, so reading MediaDataList never yields null.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary
{
    public class PlaylistData : IPlaylistData, IBaseData
    {
        private IList<MediaData> mediaDataList;

        #region Public Interface
        public virtual int Id
        {
            get;
            set;
        }

        public virtual string Name
        {
            get;
            set;
        }

        /// <summary>
        /// WmpImporter looks up existing playlists by this value.
        /// </summary>
        public virtual string ImportId
        {
            get;
            set;
        }

        public virtual bool Imported
        {
            get;
            set;
        }

        public virtual System.DateTime CreatedDate
        {
            get;
            set;
        }

        public virtual System.DateTime ImportedDate
        {
            get;
            set;
        }

        public virtual System.DateTime ModifiedDate
        {
            get;
            set;
        }

        public virtual int CollectionType
        {
            get;
            set;
        }

        public virtual PlaylistThumbnail Thumbnail
        {
            get;
            set;
        }

        public virtual IList<MediaData> MediaDataList
        {
            get
            {
                // A null field, whether never set or set to null through the setter, becomes an
                // empty list on the next read.
                if (mediaDataList == null)
                    mediaDataList = new List<MediaData>();
                return mediaDataList;
            }
            set
            {
                mediaDataList = value;
            }
        }

        /// <summary>
        /// Clears all items from the media list and add back all the items
        /// that failed to export to iTunes. This is used to reset the media
        /// list so the media doesn't get exported to iTunes.
        /// </summary>
        public virtual void ClearAllExceptFailedITunesExports()
        {
            var tempList = new List<MediaData>();
            foreach (MediaData media in this.MediaDataList)
            {
                if (media.ITunesExportFailed)
                {
                    tempList.Add(media);
                }
            }
            // The property gets a new list rather than emptying the old one, so any other holder
            // of the old list keeps every entry. With three entries of which one failed export,
            // the new list holds just that one.
            MediaDataList = tempList;
        }

        #endregion
    }
}
