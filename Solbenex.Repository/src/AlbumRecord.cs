/*
 * Album row holding an id, display and sort names, a description, a modification date, and
 * references to its artist record and thumbnail record.
 */
using System;

namespace Solbenex.Repository
{
    public class AlbumRecord
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string SortName { get; set; }
        public virtual string Description { get; set; }
        public virtual DateTime ModificationDate { get; set; }
        public virtual ArtistRecord ArtistRecord { get; set; }
        public virtual MediaThumbnailRecord Thumbnail { get; set; }
    }
}
