/*
 * Holds a playlist's image as bytes or as a URI, with alt text and an anchor for markup, and a
 * back reference to its PlaylistData.
 */
namespace Solbenex.PersistentMediaLibrary
{
    public class PlaylistThumbnail : IBaseData
    {
        #region Public Interface

        public virtual int Id
        {
            get;
            set;
        }

        public virtual PlaylistData PlaylistData
        {
            get;
            set;
        }

        public virtual byte[] Thumbnail
        {
            get;
            set;
        }

        public virtual string ThumbnailUri
        {
            get;
            set;
        }

        public virtual string Alt
        {
            get;
            set;
        }

        public virtual string Anchor
        {
            get;
            set;
        }

        #endregion
    }
}
