/*
 * Holds a thumbnail image as raw bytes, together with a back reference to the MediaData it belongs
 * to.
 */
namespace Solbenex.PersistentMediaLibrary
{
    public class MediaThumbnail : IMediaThumbnail, IBaseData
    {
        #region Public Interface

        public virtual int Id
        {
            get;
            set;
        }

        public virtual MediaData MediaData
        {
            get;
            set;
        }

        public virtual byte[] Thumbnail
        {
            get;
            set;
        }

        #endregion
    }
}
