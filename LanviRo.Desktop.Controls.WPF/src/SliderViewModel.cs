using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace LanviRo.Desktop.Controls.WPF
{
    /// <summary>
    /// What the player bar's position slider shows: the track's time and duration, the position as
    /// a percent of the duration, and the download of a track that streams from the web. The
    /// slider reports where the user let go as a Seek.
    /// </summary>
    public class SliderViewModel : IViewModel
    {
        private Dispatcher dispatcher;
        private double currentTime;
        private double duration;
        private bool isDownloadInProgress;
        private int downloadProgress;

        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        public event EventHandler<SeekEventArgs> Seek = delegate { };

        /// <summary>
        /// Set while the user holds the slider, so player updates do not move it.
        /// </summary>
        public bool IsSeeking { get; set; }

        public double Duration
        {
            get { return duration; }
            set
            {
                duration = value;
                OnPropertyChanged("Duration");
                OnPropertyChanged("DurationText");
                OnPropertyChanged("Position");
            }
        }

        public double CurrentTime
        {
            get { return currentTime; }
        }

        /// <summary>
        /// The current time as a percent of the duration; 0 while the duration is unknown.
        /// </summary>
        public double Position
        {
            get { return duration > 0 ? currentTime / duration * 100 : 0; }
        }

        public string CurrentTimeText
        {
            get { return FormatTime(currentTime); }
        }

        public string DurationText
        {
            get { return FormatTime(duration); }
        }

        public bool IsDownloadInProgress
        {
            get { return isDownloadInProgress; }
            set
            {
                isDownloadInProgress = value;
                OnPropertyChanged("IsDownloadInProgress");
            }
        }

        public int DownloadProgress
        {
            get { return downloadProgress; }
            set
            {
                downloadProgress = value;
                OnPropertyChanged("DownloadProgress");
            }
        }

        public void SetDispatcher(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Both values are in seconds.
        /// </summary>
        public void SetCurrentTrackTime(double time, double duration)
        {
            currentTime = time;
            Duration = duration;
            OnPropertyChanged("CurrentTime");
            OnPropertyChanged("CurrentTimeText");
        }

        /// <summary>
        /// Ends a drag on the slider and reports the position (a percent of the duration).
        /// </summary>
        public void SeekTo(double position)
        {
            IsSeeking = false;
            Seek(this, new SeekEventArgs(position));
        }

        private static string FormatTime(double seconds)
        {
            var time = TimeSpan.FromSeconds(Math.Max(0, seconds));
            return time.Hours > 0 ? time.ToString(@"h\:mm\:ss") : time.ToString(@"m\:ss");
        }

        private void OnPropertyChanged(string name)
        {
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action<string>(OnPropertyChanged), name);
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public class SeekEventArgs : EventArgs
    {
        /// <summary>
        /// The position as a percent of the duration.
        /// </summary>
        public double Position { get; private set; }

        public SeekEventArgs(double position)
        {
            Position = position;
        }
    }
}
