/*
 * Implements IPlannerDatabase so that the Rhs side of each sync record is the planning source.
 * Lookups use the GetByRhs queries. The source id and modification date come from the Rhs fields,
 * and the target id comes from the Lhs fields. A SyncPlanner built on this adapter therefore plans
 * changes from Rhs media and playlists back onto their Lhs counterparts. The record listings do
 * not depend on direction and call the same queries as the eastward adapter.
 */
using System.Collections.Generic;
using System;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{
    class PlannerDatabaseWestwardAdapter : IPlannerDatabase
    {
        readonly SyncDatabase database;

        public PlannerDatabaseWestwardAdapter(SyncDatabase database)
        {
            this.database = database;
        }

        public MediaSyncRecord GetMediaRecord(string mediaId)
        {
            return database.GetByRhsMediaId(mediaId);
        }

        public PlaylistSyncRecord GetPlaylistRecord(string playlistId)
        {
            return database.GetByRhsPlaylistId(playlistId);
        }

        public PlaylistSyncRecord GetPodcastRecord(string podcastId)
        {
            return database.GetByRhsPodcastId(podcastId);
        }

        /// <summary>
        /// Only playlist records in the Replicate set are returned, so PlanPlaylistDeletions only
        /// considers these.
        /// </summary>
        public IList<PlaylistSyncRecord> GetReplicaPlaylistRecords()
        {
            return database.GetPlaylistRecordsOfSet(SyncAlgorithm.Replicate);
        }

        /// <summary>
        /// All podcast records are returned whatever their set. PlanPodcastDeletions filters out
        /// the Backup set itself.
        /// </summary>
        public IList<PlaylistSyncRecord> GetPodcastRecords()
        {
            return database.GetPodcastRecords();
        }

        public IList<MediaSyncRecord> GetAllMediaRecords()
        {
            return database.GetMediaSyncRecords();
        }

        public IList<MediaSyncRecord> GetReplicaMediaRecords()
        {
            return database.GetMediaRecordsOfSet(SyncAlgorithm.Replicate);
        }

        /// <summary>
        /// Only the Rhs date is compared in MediaHasChanged, so an edit recorded on the Lhs side is
        /// not seen from this direction.
        /// </summary>
        public DateTime GetSourceModificationDate(MediaSyncRecord mediaSyncRecord)
        {
            return mediaSyncRecord.RhsModificationDate;
        }

        public String GetSourceId(MediaSyncRecord mediaSyncRecord)
        {
            return mediaSyncRecord.RhsMediaId;
        }

        public String GetTargetId(MediaSyncRecord mediaSyncRecord)
        {
            return mediaSyncRecord.LhsMediaId;
        }

        public string GetSourceId(PlaylistSyncRecord playlistSyncRecord)
        {
            return playlistSyncRecord.RhsPlaylistId;
        }

        public string GetTargetId(PlaylistSyncRecord playlistSyncRecord)
        {
            return playlistSyncRecord.LhsPlaylistId;
        }
    }
}
