using System;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// Raised when a media item has no file name, so its file cannot be read.
    /// </summary>
    public class MediaNotAccessibleException : Exception
    {
        public MediaNotAccessibleException(string mediaId)
            : base(string.Format("The file of media '{0}' cannot be accessed.", mediaId))
        {
        }
    }
}
