/*
 * Builds the inputs for a device sync from the media library and the device's sync settings.
 * CreateSyncSource handles the picture, video, audio and subscription settings in that order, and
 * each enabled one adds media, playlists or podcasts to one shared SyncSourceSet.
 * CreateSynchronizer combines such a source with a PLRepositoryForSyncing around the library, the
 * device's own repository, the app-data path and the device's transcode flags. Playlists reached
 * through several media types merge by id inside the source. Podcast episodes are sent only when
 * downloaded and of a type the device accepts. Selected ids missing from the library are skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Creates synchronization summaries/results and synchronizers.
    /// </summary>
    public static class SyncFactory
    {
        /// <summary>
        /// Create a synchronizer from the specified <paramref name="syncSource"/>.
        /// </summary>
        /// 
        /// <param name="mediaLibrary">The local repository or media library.</param>
        /// <param name="device">Our representation of the media device.</param>
        /// <param name="syncSource">The synchronization source.</param>
        /// 
        /// <returns>
        /// A synchronizer.
        /// </returns>
        /// 
        /// <exception cref="Exception"/>
        /// <exception cref="ArgumentException"/>
        public static Synchronizer CreateSynchronizer(PersistentMediaLibraryModel mediaLibrary, IDevice device, SyncSourceSet syncSource)
        {
            var syncRepository = new PLRepositoryForSyncing(mediaLibrary);
            return new Synchronizer(syncRepository, device.MediaRepository, syncSource,
                CommonFunctions.GetUserDesktopAppDataPath(), device.SyncSettings.TranscodeMusic, device.SyncSettings.TranscodeVideo);
        }

        /// <summary>
        /// Create a sync source from the settings specified.
        /// </summary>
        public static SyncSourceSet CreateSyncSource(PersistentMediaLibraryModel mediaLibrary, IDevice device)
        {
            var source = new SyncSourceSet();

            ISyncSettings syncSettings = device.SyncSettings;

            // Pictures.
            if(syncSettings.PictureSetting.Enabled)
                LoadPlaylists(mediaLibrary, syncSettings.PictureSetting, MediaType.Image, source);

            // Video.
            if(syncSettings.VideoSetting.Enabled)
                LoadPlaylists(mediaLibrary, syncSettings.VideoSetting, MediaType.Video, source);

            // Audio (music).
            if(syncSettings.AudioSetting.Enabled)
                LoadPlaylists(mediaLibrary, syncSettings.AudioSetting, MediaType.Audio, source);

            // Subscriptions.
            if(syncSettings.SubscriptionSetting.Enabled)
                LoadSubscriptions(device, mediaLibrary, syncSettings.SubscriptionSetting, source);

            // With no setting enabled, the set is returned exactly as it was constructed.
            return source;
        }

        private static void LoadPlaylists(PersistentMediaLibraryModel mediaLibrary, ISyncSetting syncSetting,
            MediaType mediaType, SyncSourceSet syncSource)
        {
            PlaylistCollection playlists = mediaLibrary.GetPlaylists();

            // An empty selection (for music: no playlist, artist, genre or album) means the whole
            // library: every non-podcast item of the type plus its items of every user playlist,
            // with the source marked as the entire library.
            if (syncSetting.SyncedPlayLists.Count <= 0 && (mediaType != MediaType.Audio ||
                syncSetting.SyncedArtists.Count + syncSetting.SyncedGenres.Count + syncSetting.SyncedAlbums.Count <= 0))
            {
                // All media of the type.
                var filters = new List<Predicate<IMedia>>
                                  {media => (mediaType == MediaType.Asset || media.Type == mediaType) && !(media is IPodcastMedia)};
                // The predicate treats MediaType.Asset as matching any type, otherwise requires an
                // equal type, and always rejects podcast episodes.
                IList<IMedia> allMedia = mediaLibrary.GetFilteredMedia(filters, null, null);
                syncSource.AddIfExists(allMedia);

                // All user playlists.
                foreach(IPlaylist playlist in playlists)
                {
                    // Each playlist contributes only its items of this type, and one with none is
                    // not added.
                    AddPlaylist(playlist, mediaType, syncSource);
                }

                // Any type with an empty selection sets this flag, and nothing in this class
                // clears it. For example, pictures with no selection mark the source as the entire
                // library even when audio has a selection.
                syncSource.IsEntireLibrary = true;
            }
            else
            {
                // Selected ids that are no longer among the library's playlists are ignored.
                foreach(ISyncPlaylist itemId in syncSetting.SyncedPlayLists)
                {
                    if(playlists.ContainsKey(itemId.Id))
                        AddPlaylist(playlists[itemId.Id], mediaType, syncSource);
                }

                // For audio, artist, genre and album matches are added as well as the chosen
                // playlists.
                if(mediaType == MediaType.Audio)
                {
                    // All audio.
                    var filters = new List<Predicate<IMedia>>
                                      {media => media.Type == MediaType.Audio && !(media is IPodcastMedia)};

                    // Artist, genre, album.
                    filters.Add(media =>
                                    {
                                        // Artist.
                                        if(syncSetting.SyncedArtists.Any(artist => media.Artist == artist.Id))
                                        {
                                            // A matching artist id is enough; genre and album are
                                            // then not checked.
                                            return true;
                                        }

                                        // Genre.
                                        if(syncSetting.SyncedGenres.Any(genre => media.Genre == genre.Id))
                                        {
                                            return true;
                                        }

                                        // Album.
                                        if(syncSetting.SyncedAlbums.Any(album =>
                                            {
                                                // Items without album data never match an album
                                                // selection.
                                                IAlbum albumData = media.AlbumData;
                                                return albumData != null && albumData.AlbumId == album.Id;
                                            }))
                                        {
                                            return true;
                                        }

                                        // When audio has only playlists selected, all three lists
                                        // are empty and this predicate returns false for every
                                        // item.
                                        return false;
                                    });

                    IList<IMedia> music = mediaLibrary.GetFilteredMedia(filters, null, null);
                    syncSource.Add(music);
                }
            }
        }

        private static void LoadSubscriptions(IDevice device, PersistentMediaLibraryModel mediaLibrary,
            ISyncSubscriptionSetting syncSetting, SyncSourceSet syncSource)
        {
            PlaylistCollection podcasts = mediaLibrary.GetPodcasts();

            IList<IPlaylist> playlists;

            // An empty selection takes every podcast in the library.
            if(syncSetting.SyncedPlayLists.Count <= 0)
            {
                playlists = podcasts;
            }
            else
            {
                playlists = new List<IPlaylist>();
                foreach(ISyncPlaylist itemId in syncSetting.SyncedPlayLists)
                {
                    // Ids no longer among the library's podcasts are skipped.
                    if(podcasts.ContainsKey(itemId.Id))
                        playlists.Add(podcasts[itemId.Id]);
                }
            }

            // The foreach casts each entry to IPodcast, so the collection must hold only IPodcast
            // objects.
            foreach(IPodcast podcast in playlists)
            {
                AddPodcast(device, podcast, syncSetting, syncSource);
            }

            // ExportAll does not depend on the selection: it hands over the full podcast
            // collection even when only some podcasts were synced.
            if(syncSetting.ExportAll)
            {
                syncSource.ExportSubscriptions = true;
                syncSource.AllSubscriptions = podcasts.Covariant<IPlaylist, IPodcast>();
            }
        }

        private static void AddPlaylist(IPlaylist playlist, MediaType mediaType, SyncSourceSet syncSource)
        {
            IList<IMedia> mediaList = new List<IMedia>();
            foreach (IMedia media in playlist.Media)
            {
                // Only items whose type equals mediaType are kept. A mixed playlist is therefore
                // split across the type passes and merged again by id in the other AddPlaylist
                // overload.
                if (media.Type == mediaType)
                    mediaList.Add(media);
            }
            AddPlaylist(playlist.Id, playlist.Name, playlist.CollectionType, mediaList, syncSource);
        }

        private static void AddPodcast(IDevice device, IPodcast podcast, ISyncSubscriptionSetting syncSetting, SyncSourceSet syncSource)
        {
            // Don't modify the actual podcast in the local library, only what we send to the device.           
            var mediaList = new List<IMedia>();
            // The sorted list is reversed, and the count-based filters below take episodes from
            // the front of this reversed order.
            var podcastList = PLMediaUtil.GetSortedPodcastEpisodes(podcast);
            podcastList.Reverse();

            if(syncSetting.EpisodeFilterEnabled)
            {
                // An option not listed here adds no episodes, but the podcast is still added below
                // with an empty list.
                switch(syncSetting.EpisodeFilterOption)
                {
                    case EpisodeFilterOption.Latest:
                    case EpisodeFilterOption.ThreeLatest:
                    case EpisodeFilterOption.SevenLatest:
                    case EpisodeFilterOption.Latest5:
                    case EpisodeFilterOption.Latest10:
                        // The episodes are copied into a List<IMedia> before counting; podcastList
                        // itself is passed unchanged to the other filters.
                        var mediaListCopy = new List<IMedia>();
                        foreach(IMedia media in podcastList)
                        {
                            mediaListCopy.Add(media);
                        }
                        // For ThreeLatest the count is 3, so the first three syncable episodes of
                        // the reversed list are kept. Episodes that are not downloaded or not
                        // insertable are skipped.
                        mediaList.AddRange(GetLatestEpisodes(device, mediaListCopy, ToMostRecentCount(syncSetting.EpisodeFilterOption)));
                        break;
                    case EpisodeFilterOption.NotOlderThanSevenDays:
                    case EpisodeFilterOption.NotOlderThanThreeWeeks:
                        // For NotOlderThanSevenDays the cutoff is the current local time minus 7
                        // days; an episode published exactly at the cutoff is kept.
                        mediaList.AddRange(GetEpisodesPublishedSince(device, podcastList, ToPublicationDate(syncSetting.EpisodeFilterOption)));
                        break;
                    case EpisodeFilterOption.NotPlayed:
                        // Episodes with a play count of zero or less count as unplayed.
                        mediaList.AddRange(GetEpisodesNotPlayed(device, podcastList));
                        break;
                }
            }
            else
            {
                // Without a filter, every syncable episode is kept in podcast.Media order rather
                // than in the sorted order.
                foreach(var media in podcast.Media)
                {
                    if (IsMediaSyncable(device, media))
                    {
                        mediaList.Add(media);
                    }
                }
            }

            // Create a new podcast from the media list.
            // Set thumbnail to live object in local library.
            var basicPodcast = new BasicPodcast(
                podcast.Id, podcast.Name, mediaList)
            {
                Author = podcast.Author,
                CreatedDate = podcast.CreatedDate,
                Description = podcast.Description,
                Homepage = podcast.Homepage,
                Language = podcast.Language,
                LastUpdate = podcast.LastUpdate,
                Url = podcast.Url
            };

            // The thumbnail comes from the library podcast, with null passed to GetThumbnail.
            basicPodcast.SetThumbnail(podcast.GetThumbnail(null));
            // Unlike a playlist, a podcast is added even when no episode passed the filter.
            syncSource.Add(basicPodcast);
        }


        /// <summary>
        /// Walks the episodes in order and stops once count syncable ones are collected; unsyncable
        /// episodes do not use up the count. For example, count 3 over [ok, skipped, ok, ok, ok]
        /// returns the first, third and fourth.
        /// </summary>
        private static IList<IMedia> GetLatestEpisodes(IDevice device, IEnumerable<IMedia> episodes, int count)
        {
            List<IMedia> mediaList = new List<IMedia>();
            int n = 0;
            foreach (IMedia episode in episodes)
            {
                if (IsMediaSyncable(device, episode))
                {
                    mediaList.Add(episode);
                    n++;

                    // The check follows the increment, so it fires on the count-th added episode;
                    // ToMostRecentCount always gives at least 1.
                    if (n == count) break;
                }
            }
            return mediaList;
        }

        private static IList<IMedia> GetEpisodesPublishedSince(IDevice device, IEnumerable<IPodcastMedia> podcast, DateTime publicationDate)
        {
            List<IMedia> mediaList = new List<IMedia>();
            foreach (IPodcastMedia episode in podcast)
            {
                if (IsMediaSyncable(device, episode) && episode.PublicationDate >= publicationDate)
                {
                    mediaList.Add(episode);
                }
            }
            return mediaList;
        }

        private static IList<IMedia> GetEpisodesNotPlayed(IDevice device, IEnumerable<IPodcastMedia> podcast)
        {
            List<IMedia> mediaList = new List<IMedia>();
            foreach (IPodcastMedia episode in podcast)
            {
                if (IsMediaSyncable(device, episode) && episode.PlayCount <= 0)
                {
                    mediaList.Add(episode);
                }
            }
            return mediaList;
        }

        /// <summary>
        /// An episode is syncable only when its status is Downloaded and the device accepts its
        /// media type.
        /// </summary>
        private static bool IsMediaSyncable(IDevice device, IMedia episode)
        {
            return episode.Status == MediaStatus.Downloaded && CanInsertMedia(device, episode);
        }

        private static bool CanInsertMedia(IDevice device, IMedia media)
        {
            bool returner = false;
            // Any type other than audio, video or image leaves the result false, so such media is
            // never kept.
            switch (media.Type)
            {
                case MediaType.Audio:
                    returner = device.CanInsertAudio();
                    break;
                case MediaType.Video:
                    returner = device.CanInsertVideo();
                    break;
                case MediaType.Image:
                    returner = device.CanInsertImages();
                    break;
            }
            return returner;
        }

        /// <summary>
        /// Unlisted options fall back to 1, the same as Latest.
        /// </summary>
        private static int ToMostRecentCount(EpisodeFilterOption option)
        {
            switch (option)
            {
                case EpisodeFilterOption.Latest:
                    return 1;
                case EpisodeFilterOption.ThreeLatest:
                    return 3;
                case EpisodeFilterOption.SevenLatest:
                    return 7;
                case EpisodeFilterOption.Latest5:
                    return 5;
                case EpisodeFilterOption.Latest10:
                    return 10;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Cutoffs are measured back from the local time at the moment of the call; unlisted
        /// options use 7 days.
        /// </summary>
        private static DateTime ToPublicationDate(EpisodeFilterOption option)
        {
            switch (option)
            {
                case EpisodeFilterOption.NotOlderThanSevenDays:
                    return DateTime.Now - TimeSpan.FromDays(7);
                case EpisodeFilterOption.NotOlderThanThreeWeeks:
                    // 3 * 7 gives a 21-day window.
                    return DateTime.Now - TimeSpan.FromDays(3 * 7);
                default:
                    return DateTime.Now - TimeSpan.FromDays(7);
            }
        }

        private static void AddPlaylist(string id, string name, MediaCollectionType type, IList<IMedia> mediaList, SyncSourceSet syncSource)
        {
            // An empty list adds nothing, so a playlist with no items of the current type gets no
            // entry from this pass.
            if(mediaList.Count > 0)
            {
                // A hit means an earlier type pass already added this id. For example, a playlist
                // with videos and songs is created in the video pass, and its songs are appended
                // in the audio pass, because CreateSyncSource handles video before audio.
                var playlist = syncSource.GetPlaylist(id);

                if(playlist != null)
                {
                    foreach(IMedia media in mediaList)
                    {
                        playlist.Media.Add(media);
                    }
                    // The collection type is overwritten with the latest pass's value, and the
                    // existing playlist is then added to the source again.
                    playlist.CollectionType = type;
                    syncSource.Add(playlist);
                }
                else
                {
                    // The first pass for an id creates a new playlist holding the filtered list
                    // built for that pass.
                    syncSource.Add(new BasicPlaylist(
                        id, name, type, mediaList));
                }
            }
        }
    }
}
