using System;
using System.Collections.Generic;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The media a podcast view asks to download or to stop downloading.
    /// </summary>
    public class MediaListEventArgs : EventArgs
    {
        public MediaListEventArgs(IList<IMedia> media)
        {
            Media = media;
        }

        public IList<IMedia> Media { get; private set; }
    }
}
