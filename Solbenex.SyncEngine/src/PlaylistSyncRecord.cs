using System.Collections.Generic;
using System;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{

    /// <summary>
    /// This class associates the primary key of two playlists on different
    /// systems. Typically <see cref="LhsPlaylistId"/> is the
    /// id of a playlist on the desktop side and <see cref="RhsPlaylistId"/> is
    /// the id of the corresponding playlist on the device side.
    /// </summary>
    internal class PlaylistSyncRecord
    {
        /// <summary>
        /// Surrogate primary key; the virtual members let NHibernate build proxies for lazy
        /// loading.
        /// </summary>
        public virtual int Id { get; set; }
        public virtual MediaCollectionType MediaCollectionType { get; set; }
        /// <summary>
        /// The id of the playlist on the desktop side.
        /// </summary>
        public virtual string LhsPlaylistId { get; set; }
        /// <summary>
        /// The id of the playlist on the device side.
        /// </summary>
        public virtual string RhsPlaylistId { get; set; }
        /// <summary>
        /// Creation and modification dates are kept for each side separately, so a change on either
        /// side can be detected on its own.
        /// </summary>
        public virtual DateTime LhsCreationDate { get; set; }
        public virtual DateTime LhsModificationDate { get; set; }
        public virtual DateTime RhsCreationDate { get; set; }
        public virtual DateTime RhsModificationDate { get; set; }
        public virtual SyncAlgorithm SyncSet { get; set; }
        /// <summary>
        /// Currently only used for storing the name of a WPL-playlists.
        /// </summary>
        public virtual string PlaylistName { get; set; }
        /// <summary>
        /// Media records that belong to this playlist; MediaSyncRecord.Playlists is the other end
        /// of this association.
        /// </summary>
        public virtual IList<MediaSyncRecord> Items { get; set; }
    }
}
