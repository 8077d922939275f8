/*
 * A WPF player bar that only displays what a controller pushes into it through the
 * IMediaPlayerView methods, and turns button, star and slider input into events. The constructor
 * builds the rating stars in code, wires every control to its event and then clears the bar, so a
 * new bar starts with no track, a disabled slider and hidden stars. Track data, rating, repeat,
 * shuffle, volume and drawer state all come in through setters. The slider talks to the
 * SliderViewModel given in SetViewModel: a press marks it as seeking, and the release asks it to
 * seek to the slider's value.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls.WPF
{
    /// <summary>
    /// The player bar: transport buttons, the current track, its position slider, rating, volume
    /// and the drawer with the artwork. It only shows what the controller tells it and reports the
    /// user's clicks as events.
    /// </summary>
    public partial class MediaPlayer : UserControl, IMediaPlayerView
    {
        /// <summary>
        /// Five stars of 20 points each cover the rating range 0 to 100, which SetRating and
        /// OnStarClick both rely on.
        /// </summary>
        private const int StarCount = 5;
        private const int RatingPerStar = 20;

        /// <summary>
        /// Every event starts with an empty delegate, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler Play = delegate { };
        public event EventHandler PreviousUp = delegate { };
        public event EventHandler PreviousDown = delegate { };
        public event EventHandler NextUp = delegate { };
        public event EventHandler NextDown = delegate { };
        public event EventHandler ToggleExpand = delegate { };
        public event EventHandler<VolumeChangedEventArgs> VolumeChanged = delegate { };
        public event EventHandler ToggleMute = delegate { };
        public event EventHandler ToggleFullScreen = delegate { };
        public event EventHandler Navigate = delegate { };
        public event EventHandler Shuffle = delegate { };
        public event EventHandler Repeat = delegate { };
        public event EventHandler<RatingEventArgs> Rated = delegate { };

        /// <summary>
        /// Filled by the constructor, where stars[i] is the star for i + 1; SetRating checks the
        /// first n of them.
        /// </summary>
        private readonly ToggleButton[] stars = new ToggleButton[StarCount];
        /// <summary>
        /// The caller's object for the current track, returned by GetTag; null while no track is
        /// shown.
        /// </summary>
        private object tag;
        /// <summary>
        /// Non-null only when the view model passed to SetViewModel is a SliderViewModel; otherwise
        /// slider presses do nothing.
        /// </summary>
        private SliderViewModel sliderViewModel;

        public MediaPlayer()
        {
            InitializeComponent();

            for (int i = 0; i < StarCount; i++)
            {
                // Tag holds the star's number from 1 to 5, which OnStarClick multiplies by
                // RatingPerStar; the stars are not focusable, so clicking one does not take
                // keyboard focus.
                var star = new ToggleButton { Content = "\u2605", Tag = i + 1, Focusable = false, Padding = new Thickness(1, 0, 1, 0) };
                star.Click += OnStarClick;
                stars[i] = star;
                ratingPanel.Children.Add(star);
            }

            btnPlay.Click += (s, e) => Play(this, EventArgs.Empty);
            // Previous and Next report the press and the release as separate events rather than as
            // a click, so a listener can tell a short click from a held button.
            btnPrevious.PreviewMouseLeftButtonDown += (s, e) => PreviousDown(this, EventArgs.Empty);
            btnPrevious.PreviewMouseLeftButtonUp += (s, e) => PreviousUp(this, EventArgs.Empty);
            btnNext.PreviewMouseLeftButtonDown += (s, e) => NextDown(this, EventArgs.Empty);
            btnNext.PreviewMouseLeftButtonUp += (s, e) => NextUp(this, EventArgs.Empty);
            btnShuffle.Click += (s, e) => Shuffle(this, EventArgs.Empty);
            btnRepeat.Click += (s, e) => Repeat(this, EventArgs.Empty);
            btnFullScreen.Click += (s, e) => ToggleFullScreen(this, EventArgs.Empty);
            btnNavigate.Click += (s, e) => Navigate(this, EventArgs.Empty);
            btnToggle.Click += (s, e) => ToggleExpand(this, EventArgs.Empty);
            volumeControl.ToggleMute += (s, e) => ToggleMute(this, EventArgs.Empty);
            volumeControl.VolumeChanged += (s, e) => VolumeChanged(this, e);

            // Preview events tunnel to this control before the slider handles the mouse itself, so
            // seeking is marked before the thumb moves.
            positionSlider.PreviewMouseLeftButtonDown += OnSliderMouseDown;
            positionSlider.PreviewMouseLeftButtonUp += OnSliderMouseUp;

            // Puts the bar into its empty state: no text, no artwork, slider disabled, stars
            // hidden and the button showing its stopped content.
            ClearCurrentTrackInfo();
        }

        /// <summary>
        /// Height of the bar alone, with the drawer shut.
        /// </summary>
        public double CollapsedHeight
        {
            get { return barRow.Height.Value; }
        }

        /// <summary>
        /// Height of the bar with the drawer open.
        /// </summary>
        public double ExpandedHeight
        {
            // Adds the drawer's height to the bar row's; DeltaHeight below is therefore the
            // drawer's height, for example 60 + 200 - 60 = 200.
            get { return barRow.Height.Value + drawer.Height; }
        }

        public double DeltaHeight
        {
            get { return ExpandedHeight - CollapsedHeight; }
        }

        /// <summary>
        /// The drawer button is disabled while the window animates the drawer.
        /// </summary>
        public void EnableToggle(bool enable)
        {
            btnToggle.IsEnabled = enable;
        }

        public void SetCurrentTrackInfo(string title, string artist, string album, double position, int rating, object tag)
        {
            // Unlike UpdateCurrentTrackInfo, this also enables the position slider, so it is meant
            // for a newly started track.
            UpdateCurrentTrackInfo(title, artist, album, position, rating, tag);
            positionSlider.IsEnabled = true;
        }

        public void UpdateCurrentTrackInfo(string title, string artist, string album, double position, int rating, object tag)
        {
            // Only text, rating and tag change here; the slider and the artwork keep their state.
            this.tag = tag;
            // A null title, artist or album shows as an empty field.
            titleText.Text = title ?? string.Empty;
            artistText.Text = artist ?? string.Empty;
            albumText.Text = album ?? string.Empty;
            SetRating(rating);
        }

        public void ClearCurrentTrackInfo()
        {
            tag = null;
            titleText.Text = string.Empty;
            artistText.Text = string.Empty;
            albumText.Text = string.Empty;
            artwork.Source = null;
            positionSlider.IsEnabled = false;
            SetRating(-1);
            // Passing false switches the play button back to its stopped content.
            SetPlayback(false, new Time(0L));
        }

        /// <summary>
        /// The rating runs from 0 to 100, 20 a star; a negative rating (podcasts) hides the stars.
        /// </summary>
        public void SetRating(int rating)
        {
            // Hidden rather than Collapsed, so the panel keeps its space and the bar layout does
            // not shift.
            ratingPanel.Visibility = rating < 0 ? Visibility.Hidden : Visibility.Visible;
            // Rounds to the nearest star by adding half a star before dividing: 50 gives 60 / 20 =
            // 3 stars, 49 gives 59 / 20 = 2, and 100 gives 5.
            int lit = rating < 0 ? 0 : (rating + RatingPerStar / 2) / RatingPerStar;
            for (int i = 0; i < StarCount; i++)
                stars[i].IsChecked = i < lit;
        }

        public void SetPlayback(bool on, Time duration)
        {
            btnPlay.Content = on ? "\u275A\u275A" : "\u25B6";
        }

        public void SetArtwork(Bitmap artwork)
        {
            // A null bitmap clears the artwork.
            if (artwork == null)
            {
                this.artwork.Source = null;
                return;
            }
            // Converts the GDI+ bitmap into a WPF BitmapSource through a GDI bitmap handle.
            this.artwork.Source = Imaging.CreateBitmapSourceFromHBitmap(artwork.GetHbitmap(), IntPtr.Zero,
                Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public void SetRepeatMode(RepeatStyle repeatStyle)
        {
            switch (repeatStyle)
            {
                case RepeatStyle.RepeatAll:
                    btnRepeat.Content = "Repeat all";
                    break;
                case RepeatStyle.RepeatOne:
                    btnRepeat.Content = "Repeat one";
                    break;
                // Covers the no-repeat mode and any other value.
                default:
                    btnRepeat.Content = "Repeat";
                    break;
            }
        }

        public void ToggleShuffleMode(bool shuffle)
        {
            btnShuffle.IsChecked = shuffle;
        }

        public void SetVolume(double volume, bool mute)
        {
            volumeControl.SetVolume(volume, mute);
        }

        public void ShowVideoControls(bool show)
        {
            btnFullScreen.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Podcasts and web media are not rated, so their stars are hidden.
        /// </summary>
        public void ShowPodcastControls(bool on)
        {
            // Only ever hides the stars; passing false leaves them as they are, and a later
            // SetRating with a rating of 0 or more shows them again.
            if (on)
                ratingPanel.Visibility = Visibility.Hidden;
        }

        public void ShowToggle(bool open)
        {
            // The drawer button's checked state and its content both follow the given open state.
            btnToggle.IsChecked = open;
            btnToggle.Content = open ? "\u25BC" : "\u25B2";
        }

        public void ShowNavigationButton(bool show)
        {
            btnNavigate.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public object GetTag()
        {
            return tag;
        }

        public void SetViewModel(IViewModel viewModel)
        {
            // The view model receives this control's Dispatcher before it becomes the DataContext.
            viewModel.SetDispatcher(Dispatcher);
            // Any other view model type leaves sliderViewModel null, and the slider handlers then
            // do nothing.
            sliderViewModel = viewModel as SliderViewModel;
            DataContext = viewModel;
        }

        private void OnStarClick(object sender, RoutedEventArgs e)
        {
            // The star's Tag is its number, so the third star gives 3 * 20 = 60, which SetRating
            // turns back into 3 lit stars before the Rated event reports 60.
            int starNumber = (int)((ToggleButton)sender).Tag;
            SetRating(starNumber * RatingPerStar);
            Rated(this, new RatingEventArgs(starNumber * RatingPerStar));
        }

        private void OnSliderMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The press marks the view model as seeking; the matching release below hands it the
            // value the slider holds when the button is released.
            if (sliderViewModel != null)
                sliderViewModel.IsSeeking = true;
        }

        private void OnSliderMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sliderViewModel != null)
                sliderViewModel.SeekTo(positionSlider.Value);
        }
    }

    /// <summary>
    /// Carries the rating the user picked with a star, always a multiple of 20 from 20 to 100.
    /// </summary>
    public class RatingEventArgs : EventArgs
    {
        /// <summary>
        /// The rating from 0 to 100, 20 a star.
        /// </summary>
        public int Rating { get; private set; }

        public RatingEventArgs(int rating)
        {
            Rating = rating;
        }
    }
}
