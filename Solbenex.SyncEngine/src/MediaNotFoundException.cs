using System;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// Raised when a planned media item is no longer in its repository.
    /// </summary>
    public class MediaNotFoundException : Exception
    {
        public MediaNotFoundException(string mediaId)
            : base(string.Format("Media '{0}' was not found.", mediaId))
        {
        }
    }
}
