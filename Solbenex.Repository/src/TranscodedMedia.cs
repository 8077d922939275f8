using System;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
    /// <summary>
    /// A transcoded copy of a media item, written to a temporary file. It is named, tagged and
    /// shown like the original, under the extension of its new format; deleting it deletes the
    /// temporary file.
    /// </summary>
    public class TranscodedMedia : FileMedia
    {
        private readonly IMedia original;

        public TranscodedMedia(string filePath, IMedia original)
            : base(filePath, Path.ChangeExtension(original.FileName, Path.GetExtension(filePath)))
        {
            this.original = original;
        }

        public override string Title
        {
            get { return original.Title; }
        }

        public override string Artist
        {
            get { return original.Artist; }
        }

        public override string Album
        {
            get { return original.Album; }
        }

        public override string AlbumArtist
        {
            get { return original.AlbumArtist; }
        }

        public override string Genre
        {
            get { return original.Genre; }
        }

        public override IAlbum AlbumData
        {
            get { return original.AlbumData; }
        }

        public override Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated)
        {
            return original.GetThumbnail(thumbnailUpdated);
        }

        public override bool CanDelete
        {
            get { return true; }
        }

        public override void Delete()
        {
            File.Delete(Location.LocalPath);
        }
    }
}
