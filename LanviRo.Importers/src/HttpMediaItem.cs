/*
 * Plans a plain HTTP download whose destination is fixed when the item is built: a folder taken
 * from the user's preferences, created if missing, and a sanitized file name. Data is written
 * under that name plus .part. RestoreFilename then registers a new media entry, passing both the
 * final name and the partial file to NewLocation, while DeleteTempFile removes the partial file
 * instead.
 */
namespace LanviRo.Importers
{
    using System;
    using System.Globalization;
    using System.IO;
    using LanviRo.Model.Implementation;
    using LanviRo.Model.Interfaces;
    using Solbenex.Components.Common;
    using Solbenex.PersistentMediaLibrary;
    using Solbenex.Repository;

    public class HttpMediaItem : IDownloadItem
    {
        /// <summary>
        /// Use extension .part to hide media: Common.IsMediaExtension returns false for unknown extensions
        /// </summary>
        private const string partExt = ".part";

        /// <summary>
        /// Final path, set once by the constructor, from which TempFilename, Filename and
        /// Foldername are all derived; for example, a path ending in clip.mp4 gives a TempFilename
        /// ending in clip.mp4.part and a Filename of clip.mp4.
        /// </summary>
        private readonly string mediaFilename;

        public Uri SourceUri
        {
            get;
            private set;
        }

        public ImportType ImportType
        {
            get { return ImportType.HttpDownload; }
        }

        public MediaType Type
        {
            get;
            private set;
        }

        public IMedia Media
        {
            get;
            private set;
        }

        public string TempFilename
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}{1}", this.mediaFilename, partExt); }
        }

        public string Filename
        {
            get
            {
                return Path.GetFileName(this.mediaFilename);
            }
        }

        public string Foldername
        {
            get
            {
                return Path.GetDirectoryName(this.mediaFilename);
            }
        }

        /// <summary>
        /// Runs the three-argument constructor first, so folder creation and naming happen before
        /// Media is set.
        /// </summary>
        public HttpMediaItem(Uri mediaLink, string filename, MediaType type, IMedia media)
            : this(mediaLink, filename, type)
        {
            this.Media = media;
        }

        public HttpMediaItem(Uri mediaLink, string filename, MediaType type)
        {
            this.SourceUri = mediaLink;
            this.Type = type;

            IUserModel userModel = DTInject.Kernel.Get<IUserModel>();
            IUserPreferencesModel userPreferencesModel = DtModel.Instance.UserPreferences;
            // The destination is the default folder for this media type joined with the user's
            // download folder name.
            string destFolder = Path.Combine(userPreferencesModel.GetDefaultPathFor(type), userModel.DownloadFoldername);

            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }

            // The name goes through SanitizeHtmlEncoded before it is joined with the folder, and
            // the combined path then goes through GetUniqueFilename.
            this.mediaFilename = PathUtility.GetUniqueFilename(Path.Combine(destFolder, ImporterUtilities.SanitizeHtmlEncoded(filename)));
        }

        public void RestoreFilename(ImportKind importKind)
        {
            try
            {
                // Does nothing when no partial file exists, which leaves Media unchanged.
                if (File.Exists(this.TempFilename))
                {
                    IPersistentMediaLibraryModel mediaLibrary = DtModel.Instance.MediaLibrary;
                    // The type comes from the final file name, not from the Type given to the
                    // constructor. The new shallow media replaces any Media passed in, and it
                    // allows auto delete only for movie imports.
                    MediaType mediaType = MetadataUtil.MediaTypeFromFile(this.mediaFilename);
                    this.Media = mediaLibrary.CreateShallowMedia(string.Empty, mediaType, null);
                    this.Media.AllowAutoDelete = importKind == ImportKind.Movie;
                    this.Media.NewLocation(new Uri(this.mediaFilename), new Uri(this.TempFilename));
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Unable to rename file after download: " + this.TempFilename);
                throw;
            }
        }

        public void DeleteTempFile()
        {
            try
            {
                if (File.Exists(this.TempFilename))
                {
                    File.Delete(this.TempFilename);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Unable to delete partial file: " + this.TempFilename);
            }
        }
    }
}
