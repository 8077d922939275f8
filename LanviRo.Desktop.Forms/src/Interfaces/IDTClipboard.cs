using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// Carries media between the program's own views during drag and drop. CopyMediaItems keeps
    /// the media and returns the text to put in the drag data; at the drop the other members read
    /// the media back from that text, from files dragged in from Explorer, or a web link.
    /// </summary>
    public interface IDTClipboard
    {
        /// <summary>
        /// The device the copied media came from, or null.
        /// </summary>
        IDevice Device { get; }

        /// <summary>
        /// The playlist that was copied, or null.
        /// </summary>
        IPlaylist Playlist { get; }

        string CopyMediaItems(IEnumerable<IMedia> mediaItems);

        string CopyMediaItems(IEnumerable<IMedia> mediaItems, IDevice device);

        string CopyMediaItems(IPlaylist playlist);

        bool ContainMediaItems(DragEventArgs e);

        bool ContainMediaItemsOfType(DragEventArgs e, IList<MediaType> mediaTypes);

        IEnumerable<IMedia> ClipboardMediaItems(DragEventArgs e);

        IEnumerable<IMedia> ClipboardMediaItemsOfType(DragEventArgs e, MediaType mediaType);

        IEnumerable<IMedia> ClipboardMediaItemsOfType(DragEventArgs e, IList<MediaType> mediaTypes);

        /// <summary>
        /// The web link (http or https) in the drag data, or null.
        /// </summary>
        Uri ContainsValidUri(DragEventArgs e);

        /// <summary>
        /// The web link in the drag data if it can be downloaded as media, or null.
        /// </summary>
        Uri ContainsMediaUri(DragEventArgs e);
    }
}
