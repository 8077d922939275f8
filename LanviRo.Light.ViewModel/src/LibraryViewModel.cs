using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Light.ViewModel
{
    public class LibraryEventArgs : EventArgs
    {
        public LibraryStatistics LibraryStats { get; private set; }

        public LibraryEventArgs(LibraryStatistics libraryStats)
        {
            LibraryStats = libraryStats;
        }
    }

    /// <summary>
    /// The media library as the sync pages show it: its playlists, albums, artists and genres to
    /// pick from, and its song and video counts. The lists are read once the library has finished
    /// loading; Initialized is raised on the dispatcher thread when they are ready. Each later
    /// load of the library recounts the media and raises MediaCountsChanged.
    /// </summary>
    public class LibraryViewModel : DtViewModelBase
    {
        public event EventHandler<LibraryEventArgs> Initialized = delegate { };
        public event EventHandler MediaCountsChanged = delegate { };

        private IPersistentMediaLibraryModel libraryModel;
        private int loadStarted;
        private volatile bool isInitialized;

        public LibraryViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        public LibraryStatistics LibraryStats { get; private set; }

        public int SongCount { get; private set; }
        public int VideoCount { get; private set; }

        public CategoryItemCollection MusicPlaylists { get; private set; }
        public CategoryItemCollection VideoPlaylists { get; private set; }
        public CategoryItemCollection Albums { get; private set; }
        public CategoryItemCollection Artists { get; private set; }
        public CategoryItemCollection Genres { get; private set; }

        /// <summary>
        /// Subscribes before looking at the state, so a load that finishes in between is not
        /// missed; the first of the two to see a loaded library reads it.
        /// </summary>
        public void Init()
        {
            libraryModel = DtModel.Instance.MediaLibrary;
            libraryModel.LoadingStateChange += OnLoadingStateChange;
            if (libraryModel.LoadingState >= LoadingState.Done)
            {
                LoadAsync();
            }
        }

        private void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
        {
            if (e.LoadingState != LoadingState.Done)
            {
                return;
            }

            if (isInitialized)
            {
                ThreadPool.QueueUserWorkItem(x => UpdateCounts());
            }
            else
            {
                LoadAsync();
            }
        }

        private void LoadAsync()
        {
            if (Interlocked.Exchange(ref loadStarted, 1) == 1)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(x =>
            {
                var library = libraryModel;
                if (library == null)
                {
                    return;
                }

                int audio, video, image;
                library.CountMediaTypes(out audio, out video, out image);

                var playlists = library.GetFilteredPlaylists(new Predicate<IPlaylist>[] { playlist => !(playlist is IPodcast) }, null);
                var musicPlaylists = new PlaylistItemCollection(playlists, MediaType.Audio);
                var videoPlaylists = new PlaylistItemCollection(playlists, MediaType.Video);

                var distinct = library.GetDistinctByType(new[] { ColumnId.Artist, ColumnId.Genre }, MediaType.Audio);
                var artists = new CategoryItemCollection(SyncCategory.Artist, distinct[0]);
                var genres = new CategoryItemCollection(SyncCategory.Genre, distinct[1]);

                var songs = library.GetFilteredMedia(new Predicate<IMedia>[] { media => media.Type == MediaType.Audio && media.AlbumData != null }, null, null);
                var albums = new CategoryItemCollection(songs.Select(media => media.AlbumData)
                                                             .GroupBy(album => album.AlbumId)
                                                             .Select(group => group.First()));
                var stats = library.LibraryStats;

                // Always queued: this runs on a pool thread. The priority form of BeginInvoke is
                // the one Mono's dispatcher also implements.
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (libraryModel == null)
                    {
                        return;
                    }
                    SongCount = audio;
                    VideoCount = video;
                    MusicPlaylists = musicPlaylists;
                    VideoPlaylists = videoPlaylists;
                    Artists = artists;
                    Genres = genres;
                    Albums = albums;
                    LibraryStats = stats;
                    isInitialized = true;
                    Initialized(this, new LibraryEventArgs(stats));
                }));
            });
        }

        private void UpdateCounts()
        {
            var library = libraryModel;
            if (library == null)
            {
                return;
            }

            int audio, video, image;
            library.CountMediaTypes(out audio, out video, out image);
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (libraryModel == null || (SongCount == audio && VideoCount == video))
                {
                    return;
                }
                SongCount = audio;
                VideoCount = video;
                MediaCountsChanged(this, EventArgs.Empty);
            }));
        }

        public override void Cleanup()
        {
            if (libraryModel != null)
            {
                libraryModel.LoadingStateChange -= OnLoadingStateChange;
                libraryModel = null;
            }
            base.Cleanup();
        }

        /// <summary>
        /// The library's playlists that hold media of one type, each counted by that type only,
        /// as the sync takes from them. Items are keyed by playlist id and show its name.
        /// </summary>
        private class PlaylistItemCollection : CategoryItemCollection
        {
            public PlaylistItemCollection(IEnumerable<IPlaylist> playlists, MediaType mediaType)
                : base(SyncCategory.Playlist)
            {
                foreach (var playlist in playlists)
                {
                    int count = playlist.Media.Count(media => media.Type == mediaType);
                    if (count > 0)
                    {
                        AddItem(new PlaylistItemViewModel(playlist, count));
                    }
                }
            }
        }

        private class PlaylistItemViewModel : CategoryItemViewModel
        {
            private readonly string playlistId;

            public PlaylistItemViewModel(IPlaylist playlist, int count)
            {
                playlistId = playlist.Id;
                Name = playlist.Name;
                trackCount = count;
            }

            public override string Id
            {
                get { return playlistId; }
            }
        }
    }
}
