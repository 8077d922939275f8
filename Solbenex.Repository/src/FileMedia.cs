/*
 * Represents a media file on the local file system as IMedia, with the file path as its identity.
 * Size, dates and media type are read from disk or derived from the extension on every request.
 * Metadata and thumbnails are delegated to shared utilities. The media belongs to no repository or
 * album and refuses deletion and album updates.
 */
using System;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
    public class FileMedia : MediaBase
    {
        #region Member Variables

        private readonly string filePath = null;

        private readonly string nameToSet = null;

        private DateTime metadataModDate = DateTime.MinValue;

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// The display name is stored apart from the path, so FileName can differ from the file's
        /// real name.
        /// </summary>
        public FileMedia(string filePath, string name)
        {
            nameToSet = name;
            this.filePath = filePath;
        }

        /// <summary>
        /// Defaults the display name to the last path segment; for example, C:\Music\a.mp3 gives
        /// a.mp3.
        /// </summary>
        public FileMedia(string filePath) : this(filePath, Path.GetFileName(filePath))
        {
        }

        #endregion Constructor

        #region IMedia Members

        public override string Id
        {
            // The full path doubles as the Id, so two instances for the same path share an Id.
            get { return this.filePath; }
        }

        public override string FileName
        {
            get { return nameToSet; }
        }

        public override MediaType Type
        {
            get { return PathUtility.GetMediaType(Path.GetExtension(filePath)); }
        }

        public override IMediaRepository MediaRepository
        {
            get { return null; }
        }

        public override bool Protected
        {
            get { return PathUtility.IsProtected(filePath); }
        }

        public override ulong Size
        {
            get
            {
                // A new FileInfo is built on each call, so the size tracks the file's current
                // length; a missing file makes the Length read throw.
                FileInfo fileInfo = new FileInfo(this.filePath);
                return (ulong)fileInfo.Length;
            }
        }

        public override DateTime ModificationDate
        {
            get { return File.GetLastWriteTime(this.filePath); }
        }

        public override DateTime CreationDate
        {
            get { return File.GetCreationTime(this.filePath); }
        }

        public override DateTime AddedDate
        {
            get { throw new System.NotImplementedException(); }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override Stream OpenRead()
        {
            // Sharing with FileShare.Read lets other readers open the file at the same time but
            // blocks writers while this stream is open.
            return File.Open(this.filePath, FileMode.Open, 
                             FileAccess.Read, FileShare.Read);
        }

        public override bool CanDelete
        {
            get { return false; }
        }

        public override void Delete()
        {
            throw new InvalidOperationException("Delete operation not supported");
        }

        public override bool CanLocate
        {
            get { return true; }
        }

        public override Uri Location
        {
            // The path must be absolute, because Uri construction throws for a relative path.
            get { return new Uri(this.filePath); }
        }

        protected override IMetadata MediaMetadata
        {
            get { return Utilities.GetMetadata(this); }
        }

        public override DateTime MetadataModDate
        {
            get
            {
                return metadataModDate;
            }

            set
            {
                // The value passes through DateTimeUtility.NormalizeResolution before it is
                // stored, so a read may not return exactly what was set.
                metadataModDate = DateTimeUtility.NormalizeResolution(value);
            }
        }

        public override Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated)
        {
            // Thumbnail creation goes to the shared Thumbnailer instance, which also receives the
            // update callback.
            return Thumbnailer.Instance.GetThumbnail(this, thumbnailUpdated);
        }


        public override float DownloadPercentage
        {
            get { throw new System.NotImplementedException(); }
        }

        public override IAlbum AlbumData
        {
            get { return null; }
        }

        public override void UpdateAlbum(IAlbum album)
        {
            throw new System.NotSupportedException();
        }
#endregion IMedia Members
    }
}
