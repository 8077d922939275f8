// Stands in for the Windows Media Player automation interfaces of the WMPLib type library (not served): the
// members the code calls on the player, its media library and its playlists.
namespace WMPLib
{
    public interface WindowsMediaPlayer
    {
        IWMPPlaylistCollection playlistCollection { get; }
        IWMPMediaCollection mediaCollection { get; }
    }

    public interface IWMPMediaCollection
    {
        /// <summary>
        /// Every item of the library, as one playlist.
        /// </summary>
        IWMPPlaylist getAll();
    }

    public interface IWMPPlaylistCollection
    {
        IWMPPlaylistArray getAll();
    }

    public interface IWMPPlaylistArray
    {
        int count { get; }
        IWMPPlaylist Item(int lIndex);
    }

    public interface IWMPPlaylist
    {
        string name { get; }
        int count { get; }
        IWMPMedia this[int lIndex] { get; }
        string getItemInfo(string bstrName);
    }

    public interface IWMPMedia
    {
        string sourceURL { get; }
        string getItemInfo(string bstrItemName);
    }
}
