using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// Holds the media currently listed and reloads them through the active filters.
    /// </summary>
    public interface IMediaCollectionHolder
    {
        MediaCollection MediaList { get; }

        void LoadFilteredMedia(bool preserveState);
    }
}
