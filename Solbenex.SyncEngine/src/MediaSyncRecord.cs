using System.Collections.Generic;
using System;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// This class associates the primary key of two pieces of media (songs or videos)
    /// on different systems.
    /// Typically <see cref="LhsMediaId"/> is
    /// the id of a piece of media on the desktop side and <see cref="RhsMediaId"/> is
    /// the id of the corresponding one on the device side.
    /// </summary>
    internal class MediaSyncRecord
    {
        /// <summary>
        /// Surrogate primary key; the virtual members let NHibernate build proxies for lazy
        /// loading.
        /// </summary>
        public virtual int Id { get; set; }
        /// <summary>
        /// The id of the media on one side of the sync relationship. In case of a peer-to-peer
        /// sync this is the desktop side. In case of a master-slave sync this is the master.
        /// </summary>
        public virtual string LhsMediaId { get; set; }
        /// <summary>
        /// The id of the media on the other side of the sync relationship. In case of a peer-to-peer
        /// sync this is the device side. In case of a master-slave sync this is the slave.
        /// </summary>
        public virtual string RhsMediaId { get; set; } 
        /// <summary>
        /// Each side keeps its own timestamps, so a change on either side is judged against that
        /// side's last recorded state.
        /// </summary>
        public virtual DateTime LhsCreationDate { get; set; }
        public virtual DateTime LhsModificationDate { get; set; }
        public virtual DateTime RhsCreationDate { get; set; }
        public virtual DateTime RhsModificationDate { get; set; }
        public virtual SyncAlgorithm SyncSet { get; set; }
        /// <summary>
        /// Use this quick-and-dirty flag to indicate that this associated
        /// RhsMedia and LhsMedia on different sides actually point to that same
        /// physical file.
        /// </summary>
        public virtual bool IsSharedResource { get; set; }
        /// <summary>
        /// The type of the media (e.g. audio, video or podcast).
        /// </summary>
        public virtual MediaType MediaType { get; set; }
        /// <summary>
        /// Playlists that reference this media; PlaylistSyncRecord.Items is the other end.
        /// </summary>
        public virtual IList<PlaylistSyncRecord> Playlists { get; set; }
    }
}
