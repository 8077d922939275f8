/*
 * Carries a sequence of media items as event data, storing the given sequence reference as-is
 * through the settable MediaItems property.
 */
using System;
using System.Collections.Generic;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
    public class SendMediaEventArgs : EventArgs
    {
        private IEnumerable<Solbenex.Repository.IMedia> mediaItems;

        public IEnumerable<Solbenex.Repository.IMedia> MediaItems
        {
            get { return mediaItems; }
            set { mediaItems = value; }
        }

        public SendMediaEventArgs(IEnumerable<Solbenex.Repository.IMedia> mediaItems)
        {
            this.MediaItems = mediaItems;
        }
    }
}
