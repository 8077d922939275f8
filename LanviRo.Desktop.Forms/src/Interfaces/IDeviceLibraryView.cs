using System.Collections.Generic;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The library pane that lists a device's media.
    /// </summary>
    public interface IDeviceLibraryView : ILibraryView
    {
        /// <summary>
        /// The device's media in the order the pane currently shows them.
        /// </summary>
        IList<IMedia> SortedMedia { get; }
    }
}
