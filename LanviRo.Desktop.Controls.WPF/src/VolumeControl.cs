/*
 * Defines the contract a media-player view offers, made of events raised toward whoever drives it
 * and setters that push track, playback and volume state into it, plus a volume control that draws
 * a level as eight bar shapes. The control does not change its own level from mouse input:
 * pressing or dragging over the bar area raises VolumeChanged with a fraction of the width, and
 * the bars only redraw when a caller passes a value back through SetVolume. The volume button
 * raises ToggleMute, and its checked state is set again from the mute flag on every SetVolume.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;

namespace LanviRo.Desktop.Controls.WPF
{
    public enum RepeatStyle {
        Unrepeated,
        RepeatAll,
        RepeatOne
    }

    public interface IMediaPlayerView
    {
        event EventHandler Play;
        event EventHandler PreviousUp;
        event EventHandler PreviousDown;
        event EventHandler NextUp;
        event EventHandler NextDown;
        event EventHandler ToggleExpand;
        event EventHandler<VolumeChangedEventArgs> VolumeChanged;
        event EventHandler ToggleMute;
        event EventHandler ToggleFullScreen;
        event EventHandler Navigate;

        event EventHandler Shuffle;
        event EventHandler Repeat;
        event EventHandler<RatingEventArgs> Rated;

        void SetCurrentTrackInfo(
            string title, string artist, string album, double position, int rating,
            object tag);
        void UpdateCurrentTrackInfo(
            string title, string artist, string album, double position, int rating, object tag);
        void ClearCurrentTrackInfo();
        void SetRating(int rating);
        void SetPlayback(bool on, Solbenex.Components.Common.Time duration);
        void SetArtwork(System.Drawing.Bitmap artwork);
        void SetRepeatMode(RepeatStyle repeatStyle);

        void ToggleShuffleMode(bool shuffle);
        void SetVolume(double volume, bool mute);
        void ShowVideoControls(bool show);
        void ShowPodcastControls(bool on);
        void ShowToggle(bool open);
        void ShowNavigationButton(bool show);

        object GetTag();

        void SetViewModel(IViewModel viewModel);
    }

    public class VolumeChangedEventArgs : EventArgs {
        public double VolumeLevel {
            get;
            private set;
        }

        public VolumeChangedEventArgs(double volumeLevel)
        {
            this.VolumeLevel = volumeLevel;
        }
    }

    public interface IViewModel : System.ComponentModel.INotifyPropertyChanged {
        void SetDispatcher(System.Windows.Threading.Dispatcher dispatcher);
    }


    public partial class VolumeControl : UserControl
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler ToggleMute = new EventHandler(delegate(object d, EventArgs e) {});
        public event EventHandler<VolumeChangedEventArgs> VolumeChanged = new EventHandler<VolumeChangedEventArgs>(delegate(object d, VolumeChangedEventArgs e) {});
 
        private const double MAXLEVEL = 1.0;
        private const int BARCOUNT = 8;
        private double volumeLevel = 0;
        private bool isMute = false;
        /// <summary>
        /// Holds bar1 to bar8 in order; bar i is shown when i is below the computed bar count.
        /// </summary>
        private Shape[] barShapes;

        public VolumeControl()
        {
            InitializeComponent();
            // This must follow InitializeComponent because it reads the named bar elements that
            // InitializeComponent sets up; all bars start hidden.
            this.InitVolumeBars();

            btnVolume.Click += new RoutedEventHandler(btnVolume_Click);
            VolumeBars.MouseMove += new MouseEventHandler(this.OnVolumeMouseMove);
            VolumeBars.MouseLeftButtonDown += new MouseButtonEventHandler(this.OnVolumeMouseLeftButtonDown);
        }

        private void btnVolume_Click(object sender, RoutedEventArgs e)
        {
            ToggleMute(this, EventArgs.Empty);
        }

        private void InitVolumeBars()
        {
            this.barShapes = new Shape[BARCOUNT] {this.bar1,this.bar2, this.bar3, this.bar4, this.bar5,this.bar6,this.bar7,this.bar8 };

            foreach (Shape shape in this.barShapes)
                shape.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The level is meant to lie between 0 and MAXLEVEL but is not clamped. A level of 2 gives
        /// 16, so all 8 bars show, and a negative level shows none.
        /// </summary>
        public void SetVolume(double level, bool mute)
        {
            this.volumeLevel = level;
            this.isMute = mute;
            UpdateDisplay();
        }

        private void OnMuteButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnVolumeMouseMove(object sender, MouseEventArgs e)
        {
            this.ProcessVolumeInteraction(e);
        }

        private void OnVolumeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ProcessVolumeInteraction(e);
        }

        private void ProcessVolumeInteraction(MouseEventArgs e)
        {
            double volumeLevel = 0;

            // Moves without the left button held are ignored, so hovering does nothing while a
            // drag with the button down keeps reporting levels.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            double x = e.GetPosition(VolumeBars).X;

            // A position of 0 or less reports 0; otherwise the level is the fraction of the width,
            // e.g. 30 px of 120 px gives 0.25.
            if (x > 0)
                volumeLevel = x / VolumeBars.ActualWidth;

            VolumeChanged(this, new VolumeChangedEventArgs( volumeLevel ) );
        }

        private void UpdateDisplay()
        {
            // For example, 0.3 × 8 = 2.4 rounds to 2 bars, and 0.5625 × 8 = 4.5 rounds away from
            // zero to 5.
            int numVisibleBars = (int)Math.Round(BARCOUNT * this.volumeLevel, MidpointRounding.AwayFromZero);

            // A level below 1/16, such as 0.05 giving 0.4 and rounding to 0, still shows one bar,
            // so a quiet level looks different from silence.
            if (numVisibleBars == 0 && this.volumeLevel > 0)
                numVisibleBars = 1;

            for (int i = 0; i < BARCOUNT; i++)
                this.barShapes[i].Visibility = (i < numVisibleBars) ? Visibility.Visible : Visibility.Hidden;

            // Mute shows only as the button's checked state, so the bars keep showing the stored
            // level while muted.
            this.btnVolume.IsChecked = this.isMute;
        }
    }
}
