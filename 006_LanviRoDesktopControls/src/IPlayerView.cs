namespace LanviRo.Desktop.Controls
{
    using System;

    using LanviRo.Model.Interfaces;

    public enum StreamingPlaybackStatus { Stopped, Starting, Playing, Paused, Error, None = Stopped };

    /// <summary>
    /// Builds the playback graph for a source and reports streaming status back.
    /// </summary>
    public interface IPlayerView
    {
        IDTMediaPlayer CreatePlayerGraph(Uri sourceUri, double duration);
        void SetPlaybackStatus(StreamingPlaybackStatus status);
    }
}
