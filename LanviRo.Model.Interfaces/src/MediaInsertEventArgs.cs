/*
 * Event data for media inserts, updates and deletes: insert and update carry the IMedia, delete
 * only its id string.
 */
using System;

using Solbenex.Repository;

namespace LanviRo.Model.Interfaces
{
    public class MediaInsertEventArgs : EventArgs
    {
        public MediaInsertEventArgs( IMedia media )
        {
            this.Media = media;
        }

        /// <summary>
        /// Unlike most event data in this namespace, the setter is public, so one handler can
        /// replace the media that later handlers see.
        /// </summary>
        public IMedia Media
        {
            get;
            set;
        }
    }

    public class MediaUpdateEventArgs : EventArgs
    {
        public MediaUpdateEventArgs( IMedia media )
        {
            this.Media = media;
        }

        public IMedia Media
        {
            get;
            set;
        }
    }

    public class MediaDeleteEventArgs : EventArgs
    {
        public MediaDeleteEventArgs( string mediaId )
        {
            this.MediaId = mediaId;
        }

        public string MediaId
        {
            get;
            set;
        }
    }
}
