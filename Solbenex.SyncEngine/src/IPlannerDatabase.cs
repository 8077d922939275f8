/*
 * Lookups over stored sync records: single media, playlist or podcast records by id, or lists of
 * them, plus each record's source id, target id and, for media, source modification date.
 */
using System;
using System.Collections.Generic;

namespace Solbenex.SyncEngine
{
    interface IPlannerDatabase
    {
        MediaSyncRecord GetMediaRecord(string mediaId);
        PlaylistSyncRecord GetPlaylistRecord(string playlistId);
        /// <summary>
        /// Podcast records share the playlist record type, so the playlist GetSourceId and
        /// GetTargetId overloads also accept them.
        /// </summary>
        PlaylistSyncRecord GetPodcastRecord(string playlistId);
        IList<MediaSyncRecord> GetAllMediaRecords();
        IList<MediaSyncRecord> GetReplicaMediaRecords();
        IList<PlaylistSyncRecord> GetReplicaPlaylistRecords();
        IList<PlaylistSyncRecord> GetPodcastRecords();
        string GetSourceId(MediaSyncRecord mediaSyncRecord);
        string GetTargetId(MediaSyncRecord mediaSyncRecord);
        DateTime GetSourceModificationDate(MediaSyncRecord mediaSyncRecord);
        string GetSourceId(PlaylistSyncRecord playlistSyncRecord);
        string GetTargetId(PlaylistSyncRecord playlistSyncRecord);
    }
}
