// Stand-in for the iTunes COM type library (iTunesLib): sources, playlists and import status.
using System.Collections;

namespace iTunesLib
{
    /// <summary>
    /// Only three playlist kinds are declared here, while the iTunes type library also has kinds
    /// for CDs, devices and the radio tuner.
    /// </summary>
    public enum ITPlaylistKind
    {
        ITPlaylistKindUnknown,
        ITPlaylistKindLibrary,
        ITPlaylistKindUser
    }

    public enum ITUserPlaylistSpecialKind
    {
        ITUserPlaylistSpecialKindNone,
        ITUserPlaylistSpecialKindPurchases,
        ITUserPlaylistSpecialKindPodcasts,
        ITUserPlaylistSpecialKindFolder,
        ITUserPlaylistSpecialKindMusic
    }

    public interface IITSource
    {
        IITPlaylistCollection Playlists { get; }
    }

    /// <summary>
    /// Enumerates IITPlaylist objects.
    /// </summary>
    public interface IITPlaylistCollection : IEnumerable
    {
    }

    public interface IITPlaylist
    {
        string Name { get; }
        ITPlaylistKind Kind { get; }
        IITTrackCollection Tracks { get; }
        void Delete();
    }

    public interface IITUserPlaylist : IITPlaylist
    {
        ITUserPlaylistSpecialKind SpecialKind { get; }
        bool Smart { get; }
        IITPlaylist CreatePlaylist(string playlistName);
        void AddTrack(ref object iTrackToAdd);
        IITOperationStatus AddFile(string filePath);
    }

    public interface IITLibraryPlaylist : IITPlaylist
    {
        IITOperationStatus AddFile(string filePath);
    }

    public interface IITOperationStatus
    {
        bool InProgress { get; }
        IITTrackCollection Tracks { get; }
    }
}
