/*
 * Event data for IDTMediaPlayer.MediaTimeChanged, holding the playback time as a double.
 */
using System;

namespace LanviRo.Model.Interfaces
{
    public class MediaTimeEventArgs : EventArgs
    {
        public double Time
        {
            get;
            private set;
        }

        public MediaTimeEventArgs(double time)
        {
            Time = time;
        }
    }
}
