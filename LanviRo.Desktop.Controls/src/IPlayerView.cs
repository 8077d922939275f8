namespace LanviRo.Desktop.Controls
{
    using System;

    using LanviRo.Model.Interfaces;

    /// <summary>
    /// Loading, Finished and ItemNotFound are the store player's names for Starting, Stopped and
    /// Error.
    /// </summary>
    public enum StreamingPlaybackStatus { Stopped, Starting, Playing, Paused, Error, None = Stopped,
                                          Loading = Starting, Finished = Stopped, ItemNotFound = Error };

    /// <summary>
    /// Builds the playback graph for a source and reports streaming status back.
    /// </summary>
    public interface IPlayerView
    {
        IDTMediaPlayer CreatePlayerGraph(Uri sourceUri, double duration);
        void SetPlaybackStatus(StreamingPlaybackStatus status);
    }
}
