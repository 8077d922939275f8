using System.Collections.Generic;
using System;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// A collection class that contains media ids of the media that should be added or deleted
    /// and a list of pairs of media ids that should be modified.
    /// </summary>
    public class SyncChangeSet
    {
        internal SyncChangeSet()
        {
            // Every list is created up front, so IsEmpty and the counters never see null unless a
            // setter replaces a list with null.
            Insertions = new MediaCountingList<string>();
            Deletions = new MediaCountingList<string>();
            Modifications = new MediaCountingList<Modification>();
            Metadata = new MediaCountingList<Modification>();
            AlbumModifications = new MediaCountingList<Modification>();
            Skips = new List<string>();
            // A new change set starts with nothing to export.
            Export = false;
        }

        public MediaCountingList<string> Insertions { get; set; }
        public MediaCountingList<string> Deletions { get; set; }
        public MediaCountingList<Modification> Modifications { get; set; }
        public MediaCountingList<Modification> Metadata { get; set; }
        public MediaCountingList<Modification> AlbumModifications { get; set; }

        /// <summary>
        /// Items which should not be considered in the storage delta calculation.
        /// </summary>
        public List<String> Skips { get; set; }

        /// <summary>
        /// A flag to indicate that the playlist should be exported.
        /// </summary>
        public bool Export { get; set; }

        public bool IsEmpty
        {
            get
            {
                // Skips and Export do not count toward IsEmpty, so a set holding only skips
                // reports empty.
                return
                    Insertions.Count == 0 &&
                    Deletions.Count == 0 &&
                    Modifications.Count == 0 &&
                    Metadata.Count == 0 &&
                    AlbumModifications.Count == 0;
            }
        }
    }
}
