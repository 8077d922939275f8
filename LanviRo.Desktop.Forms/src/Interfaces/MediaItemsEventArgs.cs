using System;
using System.Collections.Generic;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The media items a view hands on, for example the ones to send.
    /// </summary>
    public class MediaItemsEventArgs : EventArgs
    {
        public MediaItemsEventArgs(IList<IMedia> mediaItems)
        {
            MediaItems = mediaItems;
        }

        public IList<IMedia> MediaItems { get; private set; }
    }
}
