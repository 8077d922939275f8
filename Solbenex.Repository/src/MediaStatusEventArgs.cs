using System;

namespace Solbenex.Repository
{
    /// <summary>
    /// Event arguments for MediaStatusChanged event
    /// </summary>
    public class MediaStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Construct new instance
        /// </summary>
        /// <param name="mediaItemId"></param>
        /// <param name="mediaStatus"></param>
        public MediaStatusEventArgs(string mediaItemId, MediaStatus mediaStatus)
        {
            // Both values are stored as given, without checks.
            MediaItemId = mediaItemId;
            MediaStatus = mediaStatus;
        }

        /// <summary>
        /// Media item id
        /// </summary>
        public string MediaItemId { get; set; }

        /// <summary>
        /// Media status
        /// </summary>
        public MediaStatus MediaStatus { get; set; }
    }
}
