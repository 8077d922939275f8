/*
 * Persisted thumbnail records: a base with id and location, a media variant adding type and
 * modification date, and a collection variant adding nothing.
 */
namespace Solbenex.Repository {

    public class ThumbnailRecord {
        public virtual int Id {
            get;
            set;
        }
        public virtual string Location {
            get;
            set;
        }
    }

    public class MediaThumbnailRecord : ThumbnailRecord {
        public virtual int Type {
            get;
            set;
        }
        public virtual System.DateTime ModificationDate {
            get;
            set;
        }
    }

    public class MediaCollectionThumbnailRecord : ThumbnailRecord {
    }
}
