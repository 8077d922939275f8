/*
 * Connects the player bar, the video window and the keyboard to the shared play queue and its
 * player. User actions go out as calls on playQueue and playQueue.Player, and model events come
 * back as updates to playerView, playerViewModel and videoView. The constructor collects the
 * model, views and view manager and installs CreatePlayer as the queue player's factory. It then
 * pushes the stored volume to the view, builds the slider view model, subscribes to model and view
 * events and fills a key map. Holding Next or Previous starts an 800 ms timer that turns the press
 * into fast forward or rewind. Releasing the button, or any key, ends that seek by resuming play.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Controls.WPF;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Size = System.Drawing.Size;

namespace LanviRo.Desktop
{
    public class MediaPlayerController
    {
        /// <summary>
        /// Windows message id for a left mouse button press; OnVideoViewWndProcMessage compares the
        /// video control's messages against it.
        /// </summary>
        private const int WM_LBUTTONDOWN = 0x201;

        // Models
        private readonly DtModel model;
        /// <summary>
        /// Queue taken from the model singleton; its Player property is the player that all
        /// playback calls in this class go through.
        /// </summary>
        private readonly PlayQueue playQueue;
        private readonly PlayerSettings playerSettings;
        /// <summary>
        /// Guards buttonDownTimer so creating and disposing it don't interleave.
        /// </summary>
        private readonly object timerLock = new object();

        // Views
        private readonly IMediaPlayerView playerView;
        private readonly MainWindow mainWindow;
        private readonly IVideoView videoView;
        private readonly IViewManager viewManager;
        /// <summary>
        /// Non-null only while a Next or Previous button is held and the hold delay hasn't elapsed
        /// yet; the tick and the Up handlers dispose it.
        /// </summary>
        private Timer buttonDownTimer;
        /// <summary>
        /// Which button started the current hold: true for Next (fast forward on tick), false for
        /// Previous (rewind on tick).
        /// </summary>
        private bool isNextButtonDown;

        /// <summary>
        /// Key bindings keyed by (key, Control, Alt, Shift), which must match exactly, so
        /// Ctrl+Shift+M finds no entry; each handler returns whether the key was consumed.
        /// </summary>
        private readonly Dictionary<Tuple<KeyboardKeys, bool, bool, bool>, Func<bool>> keyboardDelegateMap;

        // View Models
        private readonly SliderViewModel playerViewModel;

        public MediaPlayerController(MainWindow mainWindow)
        {
            model = DtModel.Instance;
            this.mainWindow = mainWindow;
            playerView = mainWindow.PlayerView;
            videoView = DTInject.Kernel.Get<IVideoView>();
            playerSettings = model.PlayerSettings;
            playQueue = model.PlayQueue;
            viewManager = DTInject.Kernel.Get<IViewManager>();

            // Set up delegate for creating players
            playQueue.Player.CreatePlayerDelegate = CreatePlayer;

            // Brings the volume control in line with the stored settings before any volume event
            // can arrive.
            SetPlayerViewVolumeLevel();

            ((UIElement)playerView).InvalidateVisual();

            // Create view models and connect to view
            playerViewModel = new SliderViewModel();
            // The view model must exist before RegisterViewEvents, which subscribes to its Seek
            // event; swapping the order would dereference a null field.
            playerView.SetViewModel(playerViewModel);

            // Model handlers also write to playerViewModel, so they are wired only after it
            // exists.
            RegisterModelEvents();
            RegisterViewEvents();

            // Media keys need no modifiers; the letter keys and Ctrl+MediaNext/Previous need
            // Control alone. MediaStop and MediaSelect share OnEscapeKey, while Stop fully closes
            // the player. Pause, FastForward and Rewind reuse the play/pause, next and previous
            // handlers, so the FastForward key skips a track rather than seeking.
            keyboardDelegateMap = new Dictionary<Tuple<KeyboardKeys, bool, bool, bool>, Func<bool>> {
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.MediaPlayPause, false, false, false),
                                                                                                                        OnMediaPlayPauseKey},
                                                                                                                    {
                                                                                                                        new Tuple<KeyboardKeys, bool, bool, bool>(KeyboardKeys.MediaNextTrack, false, false, false),
                                                                                                                        OnMediaNextKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.MediaPreviousTrack, false, false, false),
                                                                                                                        OnMediaPreviousKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.MediaStop, false, false, false),
                                                                                                                        OnEscapeKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.MediaSelect, false, false, false),
                                                                                                                        OnEscapeKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.Pause, false, false, false),
                                                                                                                        OnMediaPlayPauseKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.FastForward, false, false, false),
                                                                                                                        OnMediaNextKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.Rewind, false, false, false),
                                                                                                                        OnMediaPreviousKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.Stop, false, false, false),
                                                                                                                        OnStopKey},
                                                                                                                    {
                                                                                                                        new Tuple<KeyboardKeys, bool, bool, bool>(KeyboardKeys.M, true, false, false),
                                                                                                                        OnToggleMuteKey},
                                                                                                                    {
                                                                                                                        new Tuple<KeyboardKeys, bool, bool, bool>(KeyboardKeys.S, true, false, false),
                                                                                                                        OnToggleShuffleKey},
                                                                                                                    {
                                                                                                                        new Tuple<KeyboardKeys, bool, bool, bool>(KeyboardKeys.R, true, false, false),
                                                                                                                        OnToggleRepeatKey},
                                                                                                                    {
                                                                                                                        new Tuple<KeyboardKeys, bool, bool, bool>(KeyboardKeys.T, true, false, false),
                                                                                                                        OnToggleDrawerKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.MediaNextTrack, true, false, false),
                                                                                                                        OnFastForwardKey},
                                                                                                                    {
                                                                                                                        new Tuple
                                                                                                                            <KeyboardKeys, bool, bool, bool>(KeyboardKeys.MediaPreviousTrack, true, false, false),
                                                                                                                        OnRewindKey}
                                                                                                                };
        }

        /// <summary>
        /// Factory for the queue's player. It picks the message relay that hosts the new player
        /// (the video control for video, the main form view otherwise), measures the media's
        /// duration and builds the player from both.
        /// </summary>
        public IDTMediaPlayer CreatePlayer(Media media)
        {
            IWndProcMessageRelay containerChildView;

            if (media.Impl.Type == MediaType.Video)
            {
                containerChildView = videoView.VideoControl;
            }
            else
            {
                containerChildView = DTInject.Kernel.Get<IMainFormView>();
            }

            // Duration goes over as fractional seconds, e.g. a 2:30 clip gives 150.0.
            var duration = MediaUtil.GetDuration(media.Impl).TotalSeconds;

            return PlayerUtil.CreateMediaPlayer(media.Impl, duration, containerChildView);
        }

        /// <summary>
        /// Keyboard events from both the video view and the main window share OnKeyDown and
        /// OnKeyUp, so shortcuts work from whichever of the two raises them.
        /// </summary>
        private void RegisterViewEvents()
        {
            playerView.Play += OnPlay;
            playerView.NextUp += OnNextUp;
            playerView.NextDown += OnNextDown;
            playerView.PreviousUp += OnPreviousUp;
            playerView.PreviousDown += OnPreviousDown;
            playerView.Rated += OnRated;
            playerViewModel.Seek += OnSeek;
            playerView.Repeat += OnRepeat;
            playerView.Shuffle += OnShuffle;
            playerView.ToggleExpand += OnToggleExpand;
            playerView.ToggleMute += OnToggleMute;
            playerView.VolumeChanged += OnUserChangedVolume;
            playerView.ToggleFullScreen += OnFullScreen;
            playerView.Navigate += OnNavigate;

            videoView.Closed += OnVideoViewClosed;
            videoView.VideoControl.OnWndProcMessage += OnVideoViewWndProcMessage;
            videoView.KeyboardKeyDown += OnKeyDown;
            videoView.KeyboardKeyUp += OnKeyUp;
            mainWindow.KeyboardKeyDown += OnKeyDown;
            mainWindow.KeyboardKeyUp += OnKeyUp;
        }

        /// <summary>
        /// Drawer, queue and player events all feed the view-update handlers below; volume and mute
        /// changes both funnel into SetPlayerViewVolumeLevel.
        /// </summary>
        private void RegisterModelEvents()
        {
            playerSettings.PlayerDrawerChanged += ModelPlayerDrawerChanged;

            playQueue.IndexChanged += PlayQueueIndexChanged;
            playQueue.ShuffleChanged += PlayQueueShuffleChanged;
            playQueue.RepeatModeChanged += ModelRepeatModeChanged;
            playQueue.MediaUpdated += PlayQueueMediaUpdated;
            playQueue.MediaThumbnailChanged += PlayQueueMediaThumbnailChanged;

            playQueue.Player.Opened += MediaPlayerOpened;
            playQueue.Player.OpenFailed += MediaOpenCommandError;
            playQueue.Player.DownloadStarted += MediaDownloadStarted;
            playQueue.Player.DownloadCompleted += MediaDownloadCompleted;
            playQueue.Player.DownloadProgressChanged += MediaDownloadProgressChanged;
            playQueue.Player.PlayStateChanged += OnPlayerPlayStateChanged;
            playQueue.Player.MediaTimeChanged += OnPlayerMediaTimeChanged;
            playQueue.Player.FullScreenLost += OnPlayerFullScreenLost;
            playQueue.Player.EndOfPresentation += OnPlayerEndOfPresentation;

            playQueue.Player.VolumeChanged += ModelPlayerVolumeChanged;
            playQueue.Player.MuteChanged += ModelPlayerMuteChanged;
        }

        /// <summary>
        /// Runs when the queue moves to another item. A null media means nothing is current, so the
        /// views are reset as if the player closed, without disposing the player. Otherwise a
        /// download indicator left from the previous item is cleared, the video view is shown only
        /// for video, and the new item's info is displayed.
        /// </summary>
        private void PlayQueueIndexChanged(int index, Media media)
        {
            if (media == null)
            {
                MediaPlayerClosed();
                return;
            }
            playerViewModel.IsDownloadInProgress = false;

            ShowVideoView(media.Impl.Type == MediaType.Video);
            DisplayMediaInfo(media);
        }

        /// <summary>
        /// Showing also turns on the video view's progress indicator, which MediaPlayerOpened or
        /// MediaOpenCommandError later hides.
        /// </summary>
        private void ShowVideoView(bool show)
        {
            if (show)
            {
                viewManager.ShowVideoView();
                videoView.ShowProgress();
                return;
            }

            viewManager.HideVideoView();
        }

        private void OnPlayerMediaTimeChanged(object sender, MediaTimeEventArgs e)
        {
            // While the user drags the slider, player time ticks are ignored so the thumb isn't
            // pulled back under the pointer.
            if (!playerViewModel.IsSeeking)
            {
                playerViewModel.SetCurrentTrackTime(e.Time, playQueue.Player.Duration);
            }
        }

        private void OnPlayerPlayStateChanged(object sender, PlayStateEventArgs e)
        {
            // Play/pause button and duration refresh on every state change; a stop also leaves
            // full screen.
            playerView.SetPlayback(e.PlayState == PlayState.Playing, (Time)playQueue.Player.Duration);
            if (e.PlayState == PlayState.Stopped)
            {
                videoView.SetFullScreen(false);
            }
        }

        private void OnPlayerEndOfPresentation(object sender, EventArgs e)
        {
            // Closes only when the video view is visible; otherwise this handler leaves the player
            // as it is.
            if (videoView.IsVisible)
            {
                ClosePlayer();
            }
        }

        private void OnPlayerFullScreenLost(object sender, EventArgs e)
        {
            videoView.SetFullScreen(false);
        }

        private void OnVideoViewClosed(object sender, ClosedEventArgs e)
        {
            ClosePlayer();
        }

        /// <summary>
        /// Disposes the queue's player first, then resets the views; reached from the video window
        /// closing, the Stop key, and Escape outside full screen.
        /// </summary>
        private void ClosePlayer()
        {
            playQueue.Player.Dispose();
            MediaPlayerClosed();
        }

        private void MediaPlayerOpened(object sender, EventArgs e)
        {
            // The open succeeded, so the loading indicator, any earlier error message and the
            // download flag are cleared.
            videoView.HideProgress();
            videoView.HideErrorMessage();
            playerViewModel.IsDownloadInProgress = false;
        }

        /// <summary>
        /// Hides the video view and zeroes the track info and slider.
        /// </summary>
        private void MediaPlayerClosed()
        {
            viewManager.HideVideoView();
            playerView.ClearCurrentTrackInfo();
            playerViewModel.IsDownloadInProgress = false;
            playerViewModel.SetCurrentTrackTime(0, 0);

            // If the drawer is open and auto-open on playback is set, the drawer is closed through
            // ToggleExpand(false), which leaves that preference unchanged.
            if (playerSettings.DrawerIsOpen && playerSettings.OpenDrawerOnPlayback)
            {
                ToggleExpand(false);
            }
        }

        private void MediaOpenCommandError(object sender, LanviRo.Infrastructure.ExceptionEventArgs e)
        {
            videoView.HideProgress();
            playerViewModel.IsDownloadInProgress = false;
            // Protected media gets its own message; every other open failure shows the generic
            // playback error.
            var message = (e.Exception is ProtectedMediaException)
                              ? Resources.CantPlayProtectedVideo
                              : Resources.ErrorPlayingVideo;
            videoView.ShowErrorMessage(message);
        }

        private void MediaDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Converts bytes to a whole percentage, truncated by the int cast: 1,536 of 2,048
            // bytes gives 0.75 × 100 = 75, and 2,047 of 2,048 gives 99.
            var percent = (int)(((double)e.BytesReceived / e.TotalBytesToReceive) * 100);
            playerViewModel.DownloadProgress = percent;
        }

        private void MediaDownloadStarted()
        {
            playerViewModel.IsDownloadInProgress = true;
            // Starts the indicator at 0 so progress from an earlier download doesn't show.
            playerViewModel.DownloadProgress = 0;
        }

        private void MediaDownloadCompleted()
        {
            playerViewModel.IsDownloadInProgress = false;
        }
        #region View Event Handlers

        private void OnVideoViewWndProcMessage(Message message)
        {
            // A left click inside the video control while the video view is showing leaves full
            // screen; all other messages are ignored.
            if (message.Msg == WM_LBUTTONDOWN && viewManager.IsVideoViewShowing)
            {
                videoView.SetFullScreen(false);
            }
        }

        /// <summary>
        /// Fills the player bar for a newly current item: track info, artwork, the slider position
        /// and which control groups are visible.
        /// </summary>
        private void DisplayMediaInfo(Media media)
        {
            SetCurrentTrackInfo(media, false);
            DisplayThumbnail(media, media.GetThumbnail());
            // The slider starts at the item's initial play position rather than at zero.
            playerViewModel.SetCurrentTrackTime(media.GetInitialPlayPosition().Seconds, media.Duration.Seconds);

            var weMedia = media.Impl;
            playerView.ShowVideoControls(weMedia.Type == MediaType.Video);
            // Podcast controls appear for podcast, web and temp-file media alike.
            playerView.ShowPodcastControls(weMedia is IPodcastMedia || 
                weMedia is WebMedia || weMedia is TempFileMedia);
            // The navigation button needs both a source view the queue can show and podcast-type
            // media.
            playerView.ShowNavigationButton(playQueue.CanShowShourceView &&
                media.Impl.Type == MediaType.Podcast);
        }

        private void DisplayThumbnail(Media media, Thumbnail thumbnail)
        {
            // A null thumbnail falls back to the default image for the media type; the copy is
            // then scaled to a 110 × 110 bitmap for the view.
            if (thumbnail == null)
            {
                thumbnail = Thumbnailer.Instance.GetDefaultForMedia(media.Impl.Type);
            }

            var bitmap = new Bitmap(thumbnail.ImageCopy(), new Size(110, 110));
            playerView.SetArtwork(bitmap);
        }

        private void PlayQueueMediaThumbnailChanged(Media media, Thumbnail thumbnail)
        {
            DisplayThumbnail(media, thumbnail);
        }

        private void SetCurrentTrackInfo(Media media, bool isUpdate)
        {
            var weMedia = media.Impl;
            // Podcasts pass -1 instead of their own rating.
            var rating = weMedia is IPodcastMedia ? -1 : weMedia.Rating;
            // The view model's Duration comes from the player's Time, the same value handed to the
            // view below.
            playerViewModel.Duration = playQueue.Player.Time;
            // isUpdate picks the view's update path for changes to the current item, and the set
            // path for a newly shown one.
            if (isUpdate)
            {
                playerView.UpdateCurrentTrackInfo(weMedia.Title, weMedia.Artist, weMedia.Album,
                                                  playQueue.Player.Time, rating, media);
            }
            else
            {
                playerView.SetCurrentTrackInfo(weMedia.Title, weMedia.Artist, weMedia.Album,
                    playQueue.Player.Time, rating, media);
            }
        }

        private void PlayQueueMediaUpdated(Media media)
        {
            // Metadata changes to the current item refresh the text in place through the update
            // path.
            SetCurrentTrackInfo(media, true);
        }


        private void PlayQueueShuffleChanged(bool shuffleOn)
        {
            playerView.ToggleShuffleMode(shuffleOn);
        }

        private void ModelPlayerVolumeChanged(int volumeLevel)
        {
            // The event's level is ignored; the view is refreshed from playerSettings, just as for
            // mute changes.
            SetPlayerViewVolumeLevel();
        }

        private void ModelPlayerMuteChanged()
        {
            SetPlayerViewVolumeLevel();
        }

        private void SetPlayerViewVolumeLevel()
        {
            // Settings hold volume as a level out of 100 and the view takes a fraction: 75 becomes
            // 0.75.
            playerView.SetVolume(playerSettings.Volume / 100.0, playerSettings.IsMuted);
        }

        private void ModelPlayerDrawerChanged(bool isOpen)
        {
            // The drawer's open state drives both the main window's player animation and the
            // toggle shown on the bar.
            mainWindow.AnimatePlayer(isOpen);
            playerView.ShowToggle(isOpen);
        }

        /// <summary>
        /// Any mode other than RepeatQueue or RepeatSingle is shown as unrepeated.
        /// </summary>
        private void ModelRepeatModeChanged(RepeatMode repeatMode)
        {
            var viewRepeatStyle = RepeatStyle.Unrepeated;
            switch (repeatMode)
            {
                case RepeatMode.RepeatQueue:
                    viewRepeatStyle = RepeatStyle.RepeatAll;
                    break;

                case RepeatMode.RepeatSingle:
                    viewRepeatStyle = RepeatStyle.RepeatOne;
                    break;
            }

            playerView.SetRepeatMode(viewRepeatStyle);
        }

        private void OnPreviousDown(object sender, EventArgs e)
        {
            // Press of Previous: marks a rewind hold and starts the hold timer.
            isNextButtonDown = false;
            CreateButtonDownTimer();
        }

        private void OnPreviousUp(object sender, EventArgs e)
        {
            // The timer is disposed first so it can't tick after the release. If the hold already
            // started seeking, play resumes; otherwise the press was a tap and the queue steps
            // back.
            DisposeButtonDownTimer();

            if (playQueue.Player.IsSeeking)
            {
                SeekStop();
            }
            else
            {
                playQueue.Previous();
            }
        }

        private void OnNextDown(object sender, EventArgs e)
        {
            // Press of Next: marks a fast-forward hold and starts the hold timer.
            isNextButtonDown = true;
            CreateButtonDownTimer();
        }

        private void OnNextUp(object sender, EventArgs e)
        {
            // Mirror of OnPreviousUp: a tap advances the queue, and a release after seeking
            // resumes play.
            DisposeButtonDownTimer();

            if (playQueue.Player.IsSeeking)
            {
                SeekStop();
            }
            else
            {
                playQueue.Next();
            }
        }

        /// <summary>
        /// Ends a fast forward or rewind by calling Play; when the player isn't seeking it does
        /// nothing, so it can run on every key release.
        /// </summary>
        private void SeekStop()
        {
            if (playQueue.Player.IsSeeking)
            {
                playQueue.Player.Play();
            }
        }

        private void Next()
        {
            playQueue.Next();
        }

        private void Previous()
        {
            playQueue.Previous();
        }

        private void OnPlay(object sender, EventArgs e)
        {
            TogglePlay();
        }

        private void TogglePlay()
        {
            playQueue.Player.TogglePlayPause();
        }

        private void OnRated(object sender, RatingEventArgs e)
        {
            // A null Media means nothing is loaded and the rating is dropped; otherwise it is
            // written through BeginUpdateMetadata.
            var media = playQueue.Player.Media;
            if (media != null)
            {
                media.BeginUpdateMetadata(() => media.Rating = e.Rating);
            }
        }

        private void OnSeek(object sender, SeekEventArgs e)
        {
            // Position is a percentage of the track: with a 200-second duration, a position of 50
            // seeks to 200 / 100 × 50 = 100.
            playQueue.Player.Seek(playQueue.Player.Duration / 100 * e.Position);
        }

        private void ToggleRepeat()
        {
            playQueue.ToggleRepeatMode();
        }

        private void ToggleShuffle()
        {
            playQueue.Shuffle = !playQueue.Shuffle;
        }

        private void ToggleMute()
        {
            playQueue.Player.IsMuted = !playQueue.Player.IsMuted;
        }

        /// <summary>
        /// Flips the drawer. User toggles pass true, which also turns off auto-opening the drawer
        /// on playback. MediaPlayerClosed passes false to close it without touching that
        /// preference.
        /// </summary>
        private void ToggleExpand(bool disableAutoDrawerOpen)
        {
            playerSettings.DrawerIsOpen = !playerSettings.DrawerIsOpen;
            if (disableAutoDrawerOpen)
            {
                DtModel.Instance.PlayerSettings.OpenDrawerOnPlayback = false;
            }
        }

        private void ToggleFullScreen()
        {
            // The view toggles first and the player then takes the view's resulting state, so both
            // agree after the call.
            videoView.ToggleFullScreenMode();
            playQueue.Player.SetFullScreenMode(videoView.IsFullScreen);
        }

        private void OnRepeat(object sender, EventArgs e)
        {
            ToggleRepeat();
        }

        private void OnShuffle(object sender, EventArgs e)
        {
            ToggleShuffle();
        }

        private void OnUserChangedVolume(object sender, VolumeChangedEventArgs e)
        {
            // The view reports a fraction, converted back to a level out of 100 with Math.Round,
            // which rounds halves to even: 0.754 gives 75 and 0.125 gives 12.
            playQueue.Player.SetVolume((int)Math.Round(e.VolumeLevel * 100));
        }

        private void OnToggleMute(object sender, EventArgs e)
        {
            ToggleMute();
        }

        private void OnToggleExpand(object sender, EventArgs e)
        {
            ToggleExpand(true);
        }

        private void OnFullScreen(object sender, EventArgs e)
        {
            ToggleFullScreen();
        }

        private void OnNavigate(object sender, EventArgs e)
        {
            playQueue.ShowSourceView();
        }

        #endregion

        #region Events

        /// <summary>
        /// The key handlers below return true to mark the key as consumed; only OnEscapeKey can
        /// decline.
        /// </summary>
        private bool OnMediaPlayPauseKey()
        {
            TogglePlay();
            return true;
        }

        private bool OnMediaNextKey()
        {
            Next();
            return true;
        }

        private bool OnMediaPreviousKey()
        {
            Previous();
            return true;
        }

        /// <summary>
        /// The Stop key disposes the player and resets the views, the same as closing the video
        /// window.
        /// </summary>
        private bool OnStopKey()
        {
            ClosePlayer();
            return true;
        }

        private bool OnToggleMuteKey()
        {
            ToggleMute();
            return true;
        }

        private bool OnToggleShuffleKey()
        {
            ToggleShuffle();
            return true;
        }

        private bool OnToggleRepeatKey()
        {
            ToggleRepeat();
            return true;
        }

        private bool OnToggleDrawerKey()
        {
            ToggleExpand(true);
            return true;
        }

        /// <summary>
        /// Bound to Ctrl+MediaNext: starts seeking forward, and the next key release resumes play
        /// through OnKeyUp.
        /// </summary>
        private bool OnFastForwardKey()
        {
            playQueue.Player.FastForward();
            return true;
        }

        private bool OnRewindKey()
        {
            playQueue.Player.Rewind();
            return true;
        }

        /// <summary>
        /// Bound to MediaStop and MediaSelect. It acts only when the view's tag holds a video
        /// Media: in full screen it leaves full screen, otherwise it closes the player. For audio
        /// or no media it returns false, so the key stays unhandled.
        /// </summary>
        private bool OnEscapeKey()
        {
            var media = (Media)playerView.GetTag();
            if (media != null && media.Impl.Type == MediaType.Video)
            {
                if (videoView.IsFullScreen)
                {
                    videoView.SetFullScreen(false);
                }
                else
                {
                    ClosePlayer();
                }
                return true;
            }

            return false;
        }

        private bool OnKeyDown(KeyboardEvent keyboardEvent)
        {
            var eventWasHandled = false;

            // Tuples compare by value, so this freshly built key matches the map's entry for the
            // same key and modifiers.
            var t = new Tuple<KeyboardKeys, bool, bool, bool>(keyboardEvent.Key, keyboardEvent.Control,
                keyboardEvent.Alt, keyboardEvent.Shift);

            if (keyboardDelegateMap.ContainsKey(t))
            {
                eventWasHandled = keyboardDelegateMap[t].Invoke();
            }

            // Unbound combinations report false, leaving the key to other handlers.
            return eventWasHandled;
        }

        private bool OnKeyUp(KeyboardEvent keyboardEvent)
        {
            // Every key release ends any seek in progress and reports the key as unhandled.
            SeekStop();

            return false;
        }

        private void ButtonDownTimerTick(object sender, EventArgs e)
        {
            // Disposing first makes the timer fire once, so a hold becomes a single FastForward or
            // Rewind call, ended later by the button release or a key release.
            DisposeButtonDownTimer();
            if (isNextButtonDown)
            {
                playQueue.Player.FastForward();
            }
            else
            {
                playQueue.Player.Rewind();
            }
        }

        /// <summary>
        /// Does nothing while a timer already exists, so repeated Down events don't restart the
        /// hold delay. A 300 ms tap on Next is released before the tick, so OnNextUp disposes the
        /// timer and calls Next. Holding for a second ticks at 800 ms and starts FastForward, and
        /// the release then resumes play.
        /// </summary>
        private void CreateButtonDownTimer()
        {
            lock (timerLock)
            {
                if (buttonDownTimer == null)
                {
                    DisposeButtonDownTimer();
                    // WinForms timer: Interval is in milliseconds and Tick is raised on the UI
                    // thread.
                    buttonDownTimer = new Timer{Interval = 800};
                    buttonDownTimer.Tick += ButtonDownTimerTick;
                    buttonDownTimer.Start();
                }
            }
        }

        /// <summary>
        /// Stops, disposes and clears the timer; does nothing when there is none.
        /// </summary>
        private void DisposeButtonDownTimer()
        {
            lock (timerLock)
            {
                if (buttonDownTimer != null)
                {
                    buttonDownTimer.Stop();
                    buttonDownTimer.Dispose();
                    buttonDownTimer = null;
                }
            }
        }

        #endregion
    }
}
