/*
 * Contract for a disposable media player: callers drive playback through Play, Pause, Seek and the
 * other commands, and learn of play state, time, end of media and lost full screen through events.
 * CanSeek and CanSetFullScreen pair with Seek and SetFullScreenMode.
 */
using System;

namespace LanviRo.Model.Interfaces
{
    public interface IDTMediaPlayer : IDisposable
    {
        event EventHandler<PlayStateEventArgs> PlayStateChanged;

        event EventHandler<MediaTimeEventArgs> MediaTimeChanged;

        event EventHandler EndOfPresentation;

        event EventHandler FullScreenLost;

        Uri MediaUri
        {
            get;
        }

        double Duration
        {
            get;
        }

        double Time
        {
            get;
        }

        PlayState PlayState
        {
            get;
        }

        void Play();

        void Pause();

        void Rewind();

        void FastForward();

        void Seek(double seekTime);

        void Reset();

        void SetVolume(int newVolume);

        void SetFullScreenMode(bool fullScreenMode);

        bool CanSeek();

        bool CanSetFullScreen();
    }
}
