// Stand-in for the iTunes COM type library (iTunesLib): tracks and track collections.
using System;

namespace iTunesLib
{
    /// <summary>
    /// Declares the track and track-collection interfaces and the video-kind enumeration, with no
    /// bodies, so nothing here shows how iTunes fills or orders them.
    /// </summary>
    public enum ITVideoKind
    {
        ITVideoKindNone,
        ITVideoKindMovie,
        ITVideoKindMusicVideo,
        ITVideoKindTVShow
    }

    /// <summary>
    /// A 1-based collection of tracks.
    /// </summary>
    public interface IITTrackCollection
    {
        int Count { get; }
        IITTrack this[int index] { get; }
        IITTrack get_ItemByPlayOrder(int index);
        IITTrack get_ItemByName(string name);
    }

    public interface IITTrack
    {
        string Name { get; }
        string KindAsString { get; }
        DateTime ModificationDate { get; }
        DateTime DateAdded { get; }
        long Size { get; }
        string Artist { get; }
        string Album { get; }
        string Genre { get; }
        string Composer { get; }
        int BitRate { get; }
        int SampleRate { get; }
        /// <summary>
        /// Length in seconds.
        /// </summary>
        int Duration { get; }
        int PlayedCount { get; set; }
        int Rating { get; set; }
        DateTime PlayedDate { get; set; }
        int TrackNumber { get; }
        int TrackCount { get; }
        int DiscNumber { get; }
        int DiscCount { get; }
        int Year { get; }
        int BPM { get; }
        bool Compilation { get; }
        void Delete();
    }

    public interface IITFileOrCDTrack : IITTrack
    {
        string Location { get; }
        ITVideoKind VideoKind { get; }
    }

    public interface IITURLTrack : IITTrack
    {
        string URL { get; }
    }
}
