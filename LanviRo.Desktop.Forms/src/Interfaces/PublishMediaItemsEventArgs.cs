using System;
using System.Collections.Generic;
using LanviRo.Publishing.Plugins;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The media items to publish and the service (YouTube, Flickr) to publish them to.
    /// </summary>
    public class PublishMediaItemsEventArgs : EventArgs
    {
        public PublishMediaItemsEventArgs(IList<IMedia> mediaItems, PublishType publishType)
        {
            MediaItems = mediaItems;
            PublishType = publishType;
        }

        public IList<IMedia> MediaItems { get; private set; }

        public PublishType PublishType { get; private set; }
    }
}
