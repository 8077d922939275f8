/*
 * Plays one item at a time. BeginOpen closes whatever is open and records the new item, then
 * either starts an asynchronous download for an http or https location or queues Open on the
 * thread pool. Open builds the engine outside the lock and keeps it only if that item is still the
 * one asked for. The item, engine, download and temporary file are read and changed under the lock
 * handed in by the owner. Volume and mute live in the model's player settings and reach the engine
 * through ApplyVolume.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// The model's player: it opens one media item at a time in a playback engine made by
    /// CreatePlayerDelegate, passes the engine's events on and applies the stored volume. An item
    /// on a web server is first downloaded to a temporary file. It shares the play queue's lock.
    /// </summary>
    public class MediaPlayer : IDisposable
    {
        /// <summary>
        /// Every read and write of the four fields below happens while this lock is held.
        /// </summary>
        private readonly object threadLock;

        private IDTMediaPlayer player;
        private Media media;
        /// <summary>
        /// The running download's client; OnDownloadCompleted compares against it to ignore a
        /// download that Close cancelled or a later BeginOpen replaced.
        /// </summary>
        private WebClient download;
        /// <summary>
        /// Set as soon as a download starts, so Close deletes a partial file from a cancelled
        /// download as well as a finished one.
        /// </summary>
        private string downloadedFile;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler<PlayStateEventArgs> PlayStateChanged = (sender, e) => { };
        public event EventHandler<MediaTimeEventArgs> MediaTimeChanged = (sender, e) => { };
        public event EventHandler EndOfPresentation = (sender, e) => { };
        public event EventHandler FullScreenLost = (sender, e) => { };
        public event EventHandler Opened = (sender, e) => { };
        public event EventHandler<ExceptionEventArgs> OpenFailed = (sender, e) => { };
        public event MethodDelegate DownloadStarted = () => { };
        public event MethodDelegate DownloadCompleted = () => { };
        public event DownloadProgressChangedEventHandler DownloadProgressChanged = (sender, e) => { };
        public event MethodDelegate<int> VolumeChanged = volume => { };
        public event MethodDelegate MuteChanged = () => { };

        public MediaPlayer(object threadLock)
        {
            this.threadLock = threadLock;
        }

        /// <summary>
        /// Makes the playback engine for an item; set by the program before anything is played.
        /// </summary>
        public Func<Media, IDTMediaPlayer> CreatePlayerDelegate { get; set; }

        /// <summary>
        /// The item opened or being opened, or null.
        /// </summary>
        public Media Media
        {
            get { lock (threadLock) return media; }
        }

        public bool IsOpen
        {
            get { lock (threadLock) return player != null; }
        }

        /// <summary>
        /// The position in seconds.
        /// </summary>
        public double Time
        {
            get { lock (threadLock) return player != null ? player.Time : 0.0; }
        }

        /// <summary>
        /// In seconds; before the engine is open, the item's own duration.
        /// </summary>
        public double Duration
        {
            get
            {
                lock (threadLock)
                {
                    if (player != null)
                        return player.Duration;
                    // Before Open succeeds, the value comes from the requested item rather than
                    // from an engine.
                    return media != null ? media.Duration.Seconds : 0.0;
                }
            }
        }

        public PlayState PlayState
        {
            // With no engine, Stopped is reported, including while a download or open is still
            // pending.
            get { lock (threadLock) return player != null ? player.PlayState : PlayState.Stopped; }
        }

        /// <summary>
        /// True from a fast forward or rewind until playing resumes.
        /// </summary>
        public bool IsSeeking { get; private set; }

        /// <summary>
        /// True once the position was moved by hand since the item was opened.
        /// </summary>
        public bool SeekOccurred { get; private set; }

        public bool IsMuted
        {
            get { return DtModel.Instance.PlayerSettings.IsMuted; }
            set
            {
                // The setting is stored first so ApplyVolume reads the new value.
                DtModel.Instance.PlayerSettings.IsMuted = value;
                ApplyVolume();
                MuteChanged();
            }
        }

        /// <summary>
        /// Closes what is open and opens the item on a worker thread; Opened or OpenFailed
        /// reports the outcome.
        /// </summary>
        public void BeginOpen(Media mediaToOpen)
        {
            lock (threadLock)
            {
                // Closing before media is reassigned makes any Open still pending for the previous
                // item see a mismatch and dispose its engine.
                Close();
                media = mediaToOpen;
                SeekOccurred = false;
                IsSeeking = false;

                Uri location = mediaToOpen.Impl.Location;
                if (location != null && (location.Scheme == Uri.UriSchemeHttp || location.Scheme == Uri.UriSchemeHttps))
                {
                    // Download is started while the lock is held, so download and downloadedFile
                    // are set before any other thread can look. OnDownloadCompleted opens the item
                    // later.
                    Download(mediaToOpen, location);
                    return;
                }
            }

            // A local item is passed as both the requested and the playable item.
            ThreadPool.QueueUserWorkItem(state => Open(mediaToOpen, mediaToOpen));
        }

        public void Play()
        {
            lock (threadLock)
            {
                IsSeeking = false;
                if (player != null)
                    player.Play();
            }
        }

        public void TogglePlayPause()
        {
            lock (threadLock)
            {
                if (player == null)
                    return;

                // During a fast forward or rewind the engine may report Playing, so the toggle
                // resumes normal play instead of pausing.
                if (player.PlayState == PlayState.Playing && !IsSeeking)
                {
                    player.Pause();
                }
                else
                {
                    IsSeeking = false;
                    player.Play();
                }
            }
        }

        public void Seek(double seekTime)
        {
            lock (threadLock)
            {
                if (player != null && player.CanSeek())
                {
                    // SeekOccurred is set only when the engine accepted the seek.
                    player.Seek(seekTime);
                    SeekOccurred = true;
                }
            }
        }

        public void FastForward()
        {
            lock (threadLock)
            {
                if (player != null)
                {
                    player.FastForward();
                    // IsSeeking stays true until Play, TogglePlayPause or BeginOpen clears it.
                    IsSeeking = true;
                }
            }
        }

        public void Rewind()
        {
            lock (threadLock)
            {
                if (player != null)
                {
                    player.Rewind();
                    IsSeeking = true;
                }
            }
        }

        public void SetFullScreenMode(bool fullScreenMode)
        {
            lock (threadLock)
            {
                if (player != null && player.CanSetFullScreen())
                    player.SetFullScreenMode(fullScreenMode);
            }
        }

        /// <summary>
        /// From 0 to 100; kept in the player settings.
        /// </summary>
        public void SetVolume(int newVolume)
        {
            // The volume is stored even with no engine open; Open applies it later. For example,
            // SetVolume(40) while muted stores 40, but the engine stays at 0 until mute is turned
            // off.
            DtModel.Instance.PlayerSettings.Volume = newVolume;
            ApplyVolume();
            VolumeChanged(newVolume);
        }

        /// <summary>
        /// Closes the open item; the player stays usable for the next one.
        /// </summary>
        public void Dispose()
        {
            bool wasOpen;
            lock (threadLock)
            {
                // The state is captured under the lock, and the event is raised after the lock is
                // released.
                wasOpen = player != null;
                Close();
                media = null;
            }

            if (wasOpen)
                PlayStateChanged(this, new PlayStateEventArgs(PlayState.Stopped));
        }

        private void Download(Media mediaToOpen, Uri location)
        {
            // A random name keeps downloads apart. The extension comes from the URL path without
            // its query, so ".../clip.mp4?x=1" gives ".mp4".
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(location.AbsolutePath));
            WebClient client = new WebClient();
            client.DownloadProgressChanged += (sender, e) => DownloadProgressChanged(this, e);
            // The handler captures this client, item and file, so completion can check that the
            // download is still the current one.
            client.DownloadFileCompleted += (sender, e) => OnDownloadCompleted(client, mediaToOpen, file, e);
            download = client;
            downloadedFile = file;

            DownloadStarted();
            // DownloadFileAsync returns at once; completion arrives later through
            // DownloadFileCompleted.
            client.DownloadFileAsync(location, file);
        }

        private void OnDownloadCompleted(WebClient client, Media mediaToOpen, string file, AsyncCompletedEventArgs e)
        {
            lock (threadLock)
            {
                // A client that is no longer current was cancelled or replaced; the handler
                // returns without further action.
                if (download != client)
                    return;
                download = null;
            }
            // Disposing and raising DownloadCompleted happen outside the lock.
            client.Dispose();
            DownloadCompleted();

            // A cancelled download still raises DownloadCompleted but opens nothing.
            if (e.Cancelled)
                return;

            if (e.Error != null)
            {
                OpenFailed(this, new ExceptionEventArgs(e.Error));
                return;
            }

            // The temporary file is played, but mediaToOpen is still passed, so the identity check
            // and the resume position use the item that was asked for.
            Open(mediaToOpen, new Media(new TempFileMedia(file)));
        }

        /// <summary>
        /// Makes the engine for the playable item and starts it at the resume position. An
        /// engine made after another item was asked for is thrown away.
        /// </summary>
        private void Open(Media mediaToOpen, Media playable)
        {
            try
            {
                // The engine is made outside the lock; the check below handles a BeginOpen or
                // Dispose that happened meanwhile.
                IDTMediaPlayer newPlayer = CreatePlayerDelegate(playable);
                lock (threadLock)
                {
                    // The player check also discards a second engine when a second Open runs for
                    // the same item.
                    if (media != mediaToOpen || player != null)
                    {
                        newPlayer.Dispose();
                        return;
                    }

                    player = newPlayer;
                    player.PlayStateChanged += OnPlayStateChanged;
                    player.MediaTimeChanged += OnMediaTimeChanged;
                    player.EndOfPresentation += OnEndOfPresentation;
                    player.FullScreenLost += OnFullScreenLost;

                    // Volume is applied before Play, so playback starts at the stored level.
                    ApplyVolume();
                    double position = mediaToOpen.GetInitialPlayPosition().Seconds;
                    // The engine seeks only for a positive position it can seek to; otherwise play
                    // starts from the beginning.
                    if (position > 0 && player.CanSeek())
                        player.Seek(position);
                    player.Play();
                }

                // Opened is raised after the lock is released.
                Opened(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // Failures in creating, seeking or playing are logged with the requested item's
                // title and reported through OpenFailed.
                ErrorLog.Default.WriteError(e, "Unable to open " + mediaToOpen.Impl.Title);
                OpenFailed(this, new ExceptionEventArgs(e));
            }
        }

        /// <summary>
        /// Caller holds threadLock. Stops a running download and releases the engine and the
        /// downloaded file.
        /// </summary>
        private void Close()
        {
            if (download != null)
            {
                WebClient client = download;
                // The field is cleared before CancelAsync, so the completion handler finds a
                // mismatch and ignores this download.
                download = null;
                client.CancelAsync();
            }

            if (player != null)
            {
                // Handlers are detached before Dispose, so late engine events are not forwarded.
                player.PlayStateChanged -= OnPlayStateChanged;
                player.MediaTimeChanged -= OnMediaTimeChanged;
                player.EndOfPresentation -= OnEndOfPresentation;
                player.FullScreenLost -= OnFullScreenLost;
                player.Dispose();
                player = null;
            }

            if (downloadedFile != null)
            {
                string file = downloadedFile;
                // The path is cleared before deletion is attempted, so deletion is tried once per
                // file.
                downloadedFile = null;
                CommonFunctions.Try(() => File.Delete(file));
            }
        }

        private void ApplyVolume()
        {
            // A muted player gets volume 0; otherwise the engine gets the stored 0 to 100 value.
            PlayerSettings settings = DtModel.Instance.PlayerSettings;
            lock (threadLock)
            {
                if (player != null)
                    player.SetVolume(settings.IsMuted ? 0 : settings.Volume);
            }
        }

        private void OnPlayStateChanged(object sender, PlayStateEventArgs e)
        {
            // Each forwarder re-raises the engine event with this player as sender, so subscribers
            // never see the engine object.
            PlayStateChanged(this, e);
        }

        private void OnMediaTimeChanged(object sender, MediaTimeEventArgs e)
        {
            MediaTimeChanged(this, e);
        }

        private void OnEndOfPresentation(object sender, EventArgs e)
        {
            EndOfPresentation(this, e);
        }

        private void OnFullScreenLost(object sender, EventArgs e)
        {
            FullScreenLost(this, e);
        }
    }
}
