using System;
using System.Drawing.Imaging;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
    /// <summary>
    /// trivial lazily-initialized singleton pattern implementation based on this wikipedia article:
    /// http://en.wikipedia.org/wiki/Singleton_pattern#C.23_implementation
    /// </summary>
    class ArtworkFileStore
    {
        /// <summary>
        /// Artwork files live in the Thumbnails folder under the user's desktop app data path,
        /// created on first use.
        /// </summary>
        private readonly string artworkFolderPath;
        private static readonly string ARTWORK_FOLDER = "Thumbnails";
        
        private ArtworkFileStore()
        {
            // player stores artwork in Thumbnails folder
            artworkFolderPath = System.IO.Path.Combine(CommonFunctions.GetUserDesktopAppDataPath(), ARTWORK_FOLDER);
            if (!Directory.Exists(artworkFolderPath))
            {
                Directory.CreateDirectory(artworkFolderPath);
            }
        }

        // inner class provides the lazy instantiation for the outer class
        private class Nested
        {
            // explicit static constructor keeps the type from being marked beforefieldinit
            static Nested()
            {
            }

            /// <summary>
            /// Built the first time Instance is read, so the folder is created then and not at type
            /// load.
            /// </summary>
            internal static readonly ArtworkFileStore instance = new ArtworkFileStore();
        }

        public static ArtworkFileStore Instance
        {
            get { return Nested.instance; }
        }

        /// <summary>
        /// Add the provided artwork resource and return the new file info
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        public FileInfo AddArtwork(IResource resource)
        {
            // The resource name is used as the file name, and an existing file with that name is
            // overwritten.
            var fileName = Path.Combine(artworkFolderPath, resource.Name);

            using (var streamIn = resource.OpenRead())
            {
                using (var fileStreamOut = new FileStream(fileName, FileMode.Create))
                {
                    Copy(streamIn, fileStreamOut);
                }
            }

            return new FileInfo(fileName);
        }

        /// <summary>
        /// Add artwork from thumbnail
        /// </summary>
        /// <param name="album"></param>
        /// <param name="thumbnail"></param>
        /// <returns></returns>
        internal FileInfo AddArtwork(IAlbum album, Thumbnail thumbnail)
        {
            // The album id is used as the file name, and the thumbnail is always written as JPEG.
            var fileName = Path.Combine(artworkFolderPath, album.AlbumId);
            using (Stream streamIn = new MemoryStream(thumbnail.GetBytes(ImageFormat.Jpeg)))
            {
                using (Stream streamOut = new FileStream(fileName, FileMode.Create))
                {
                    Copy(streamIn, streamOut);
                }
            }

            return new FileInfo(fileName);
        }

        /// <summary>
        /// Remove the artwork associated with the given album
        /// </summary>
        /// <param name="album"></param>
        public void RemoveArtwork(IAlbum album)
        {
            var proxyAlbum = album as PLAlbum;
            // Only PLAlbum is handled; any other album type becomes null, and reading AlbumData
            // from it throws.
            RemoveArtwork(proxyAlbum.AlbumData);
        }

        /// <summary>
        /// Given an album reference, remove the artwork, handling common cases like read-only attribute
        /// </summary>
        /// <param name="albumData"></param>
        public void RemoveArtwork(Solbenex.PersistentMediaLibrary.IAlbumData albumData)
        {
            if (string.IsNullOrEmpty(albumData.ArtworkUrl))
                return;

            var path = Path.Combine(artworkFolderPath, albumData.ArtworkUrl);
            if (!File.Exists(path))
                return;

            try
            {
                var artworkFile = new FileInfo(path);
                // The read-only flag is cleared first, since deleting a read-only file fails.
                if (artworkFile.IsReadOnly)
                    artworkFile.IsReadOnly = false;
                artworkFile.Delete();
            }
            catch (Exception e)
            {
                // A failed delete is only logged, so the caller carries on with the file still
                // present.
                ErrorLog.Default.WriteError(e, "Unable to delete artwork: " + path);    
            }
        }

        /// <summary>
        /// Get full file path for a given album's artwork
        /// </summary>
        /// <param name="albumData"></param>
        /// <returns></returns>
        public string GetFullFilePath(Solbenex.PersistentMediaLibrary.IAlbumData albumData)
        {
            // ArtworkUrl is treated as a file name relative to the artwork folder.
            return Path.Combine(artworkFolderPath, albumData.ArtworkUrl);
        }

        /// <summary>
        /// Copies everything in src to dest
        /// </summary>
        /// <param name="src">      </param>
        /// <param name="dest">      </param>
        private static void Copy(Stream src, Stream dest)
        {
            if (src == null)
                throw new ArgumentNullException("src");
            if (dest == null)
                throw new ArgumentNullException("dest");

            int count;
            var buffer = new byte[8192];
            // Copies in 8 KB chunks until Read returns 0; dest is neither flushed nor closed here.
            while ((count = src.Read(buffer, 0, buffer.Length)) != 0)
                dest.Write(buffer, 0, count);
        }
    }
}
