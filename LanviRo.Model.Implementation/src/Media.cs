using System;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// The model's handle on one playable media item: it applies metadata changes, saves them and
    /// tells its listeners, and reports the item's thumbnail as it becomes available.
    /// </summary>
    public class Media
    {
        public event MethodDelegate<Media> Updated = media => { };
        public event MethodDelegate<Media, Thumbnail> ThumbnailChanged = (media, thumbnail) => { };

        public Media(IMedia impl)
        {
            Impl = impl;
        }

        public IMedia Impl { get; private set; }

        public int Rating
        {
            get { return Impl.Rating; }
            set { Impl.Rating = value; }
        }

        /// <summary>
        /// Zero when the item's metadata gives no duration.
        /// </summary>
        public Time Duration
        {
            get
            {
                TimeSpan duration = MediaUtil.GetDuration(Impl);
                return new Time(duration == TimeSpan.MinValue ? 0.0 : duration.TotalSeconds);
            }
        }

        /// <summary>
        /// Where playback resumes: the position, in seconds, at which the item was last left.
        /// </summary>
        public Time GetInitialPlayPosition()
        {
            return new Time((double)Impl.LastPlayPosition);
        }

        public Thumbnail GetThumbnail()
        {
            return Impl.GetThumbnail((thumbnail, media) => ThumbnailChanged(this, thumbnail));
        }

        /// <summary>
        /// The change is applied at once, so it shows right away; the item is saved and Updated
        /// raised afterwards on the model's worker thread.
        /// </summary>
        public void BeginUpdateMetadata(MethodDelegate update)
        {
            update();
            DtModel.Instance.BeginInvoke(delegate
            {
                Impl.Save();
                Updated(this);
            });
        }
    }
}
