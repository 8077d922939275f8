/*
 * Wraps a URI, a title and a size as a media item that has no owning repository. Its Id, file
 * name, location and type all come from the URI, and every date property reports the moment the
 * object was built. Reading, deleting, album updates and download percentage are refused or throw,
 * while locating is allowed. Metadata is rebuilt on each access from the type, the path's
 * extension and the title.
 */
namespace Solbenex.Repository {
	using System;
	using System.IO;
    using Solbenex.Components.Common;
    
    /// <summary>
	/// Represents a page in the selected folder
	/// </summary>   
    public class WebMedia : MediaBase {
        #region instance variables
		private readonly Uri uri;
		private readonly string title;
		private readonly ulong size;
        /// <summary>
        /// Captured once at construction, so the modification, creation and added dates are always
        /// the same instant, each passed through DateTimeUtility.NormalizeResolution.
        /// </summary>
        private readonly DateTime date = DateTime.Now;
        #endregion
        #region public methods
		public WebMedia(Uri uri, string title, ulong size) {
			this.uri = uri;
			this.title = title;
			this.size = size;
		}
        #endregion
        #region IMedia interface
        /// <summary>
        /// Gets a string that uniquely specifies the media
        /// Ideally a persistent ID that is not changed across re-imports
        /// </summary>
        public override string Id {
            // The full URI string serves as the Id, so two instances built from the same URI share
            // an Id.
            get { return uri.ToString(); }
        }
        public override string FileName {
             get  { return Path.GetFileName(uri.AbsolutePath); }
        }
        /// <summary>
		/// Gets the media type
		/// </summary>
		public override MediaType Type {
			get {
				// The path's extension is tried first; only when that gives Unknown is the
				// extension of the whole URI, which includes any query text, tried instead.
				MediaType mediaType = PathUtility.GetMediaType(Path.GetExtension(uri.AbsolutePath));
				if (mediaType == MediaType.Unknown) {
					mediaType = PathUtility.GetMediaType(Path.GetExtension(uri.AbsoluteUri));
				}
				return mediaType;
			}
		}
		public override IMediaRepository MediaRepository {
			get { return null; }
		}
		public override bool Protected {
			get { return false; }
		}
		public override ulong Size {
			get { return size; }
		}
		public override DateTime ModificationDate {
			get { return DateTimeUtility.NormalizeResolution(date); }
		}
		public override DateTime CreationDate {
			get { return DateTimeUtility.NormalizeResolution(date); }
		}
		public override DateTime AddedDate {
			get { return DateTimeUtility.NormalizeResolution(date); }
		}
		public override bool CanRead {
			get { return false; }
		}
		public override Stream OpenRead() {
			throw new NotImplementedException();
		}
		public override bool CanDelete {
			get { return false; }
		}
		public override void Delete() {
			throw new InvalidOperationException("Delete operation not supported");
		}
		public override bool CanLocate {
			get { return true; }
		}
		public override Uri Location {
			get {
				return uri;
			}
		}
		/// <summary>
		/// Gets the metadata.
		/// </summary>
		/// <value>The metadata.</value>
		protected override IMetadata MediaMetadata {
			get {
				// A new Metadata object is built on every read, so changes made to a returned
				// instance are not kept.
				IMetadata metaData = new Metadata();
				metaData.Type = this.Type;
				metaData.FileFormat = PathUtility.GetFileFormat(Path.GetExtension(uri.AbsolutePath));
				metaData.Title = title;
				return metaData;
			}
		}
		public override Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated) {
		    // The callback is not used; the default podcast thumbnail is returned directly.
		    return Thumbnailer.Instance.GetDefaultForPodcast();
	    }
		
		public override float DownloadPercentage {
			get { throw new NotImplementedException(); }
		}
		public override IAlbum AlbumData {
			get { return null; }
		}
		public override void UpdateAlbum(IAlbum album) {
			throw new NotSupportedException();
		}
        #endregion
    }
}
