using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Serialization;

using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Model.Implementation
{
    //// <summary>
    //// Media event container used to pass media specific changes from the ChangedNotifier to the UI thread(s).
    //// </summary>
    internal delegate void MediaChangedDelegate(IMedia media, LoadingState loadingState);

    //// <summary>
    //// Playlist event container used to pass playlist specific changes from the ChangedNotifier to the UI thread(s).
    //// </summary>
    internal delegate void PlaylistChangedDelegate(IPlaylist playlist, LoadingState loadingState);

    /// <summary>
    /// Album and import-info counterparts of the media and playlist change delegates, carrying the
    /// item and its loading state.
    /// </summary>
    internal delegate void AlbumChangedDelegate(IAlbum album, LoadingState loadingState);

    internal delegate void ImportInfoChangedDelegate(IImportInfo importInfo, LoadingState loadingState);

    /// <summary>
    /// One queued notification; DoNotify delivers it.
    /// </summary>
    internal interface IPLNotifierWork
    {
        void DoNotify();
    }
}
