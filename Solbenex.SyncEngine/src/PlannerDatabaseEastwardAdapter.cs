/*
 * Implements IPlannerDatabase so that the Lhs side of each sync record is the planning source.
 * Lookups use the GetByLhs queries. The source id and modification date come from the Lhs fields,
 * and the target id comes from the Rhs fields. A SyncPlanner built on this adapter therefore plans
 * changes from Lhs media and playlists onto their Rhs counterparts. The record listings do not
 * depend on direction and call the same queries as the westward adapter.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{
    class PlannerDatabaseEastwardAdapter : IPlannerDatabase
    {
        readonly SyncDatabase database;

        public PlannerDatabaseEastwardAdapter(SyncDatabase database)
        {
            this.database = database;
        }

        public MediaSyncRecord GetMediaRecord(string mediaId)
        {
            return database.GetByLhsMediaId(mediaId);
        }

        public PlaylistSyncRecord GetPlaylistRecord(string playlistId)
        {
            return database.GetByLhsPlaylistId(playlistId);
        }

        public PlaylistSyncRecord GetPodcastRecord(string podcastId)
        {
            return database.GetByLhsPodcastId(podcastId);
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
        /// Only the Lhs date is compared in MediaHasChanged, so an edit recorded on the Rhs side is
        /// not seen from this direction.
        /// </summary>
        public DateTime GetSourceModificationDate(MediaSyncRecord mediaSyncRecord)
        {
            return mediaSyncRecord.LhsModificationDate;
        }

        public String GetSourceId(MediaSyncRecord mediaSyncRecord)
        {
            return mediaSyncRecord.LhsMediaId;
        }

        public String GetTargetId(MediaSyncRecord mediaSyncRecord)
        {
            return mediaSyncRecord.RhsMediaId;
        }

        public string GetSourceId(PlaylistSyncRecord playlistSyncRecord)
        {
            return playlistSyncRecord.LhsPlaylistId;
        }

        public string GetTargetId(PlaylistSyncRecord playlistSyncRecord)
        {
            return playlistSyncRecord.RhsPlaylistId;
        }
    }
}
