using System.Drawing;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// A list row for one media item: the media, its loaded thumbnail, where the renderer last drew
    /// that thumbnail, and the playback badge shown beside the row.
    /// </summary>
    public class MediaListViewItem : ListViewItem
    {
        private PlaybackBadge playbackBadge = PlaybackBadge.Stopped;

        public IMedia Media { get; set; }

        /// <summary>
        /// The thumbnail shown in the tile views; null until it has been loaded.
        /// </summary>
        public Thumbnail Thumbnail { get; set; }

        /// <summary>
        /// Bounds of the thumbnail as last drawn, used to hit-test clicks on it.
        /// </summary>
        public Rectangle ThumbnailRectangle { get; set; }

        /// <summary>
        /// Changing the badge repaints the row.
        /// </summary>
        public PlaybackBadge PlaybackBadge
        {
            get { return playbackBadge; }
            set
            {
                if (playbackBadge == value)
                    return;
                playbackBadge = value;
                if (ListView != null && Index >= 0)
                    ListView.Invalidate(Bounds);
            }
        }
    }
}
