using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Solbenex.Components.Common;
using Solbenex.Components.iTunes;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary
{
	// handle processing of rootDirectory, as well as processing an explicit list of paths
    public class FileSystemImporter : MediaImporterBase
	{
        private static readonly object importMediaLock = new Object();   // ensures unique MediaData.applicationIds
        private readonly string rootDirectory;
		private readonly MediaType mediaType;
		private readonly string iTunesPath;
		private readonly string description;

		private FileSystemImporter(IPLSessionFactory sessionFactory)
			: base(sessionFactory, new Dictionary<string, MediaData>(), null, null, new Dictionary<string, IAlbumData>(), true)
		{
			rootDirectory = null;
			mediaType = MediaType.None;
			// Only this constructor looks up the iTunes folder, and it is the one used by the
			// list-based entry points.
			iTunesPath = iTunesImporter.GetiTunesPath(new LibraryRelay());
			if (!string.IsNullOrEmpty(iTunesPath))
				iTunesPath = iTunesPath.ToUpperInvariant();
		}

		public FileSystemImporter(string rootDirectory, IPLSessionFactory sessionFactory, MediaType mediaType, IDictionary<string, MediaData> allMedia, IDictionary<string, MediaData> updatedMedia, IDictionary<string, MediaData> importedMedia, IDictionary<string, IAlbumData> allAlbums)
			: base(sessionFactory, allMedia, updatedMedia, importedMedia, allAlbums, mediaType == MediaType.Audio)
		{
			this.rootDirectory = rootDirectory;
			this.mediaType = mediaType;
			// Enum.GetName is called through the MediaType type, so the description holds the
			// member name, for example "Import of Audio from file system".
			description = string.Format(CultureInfo.InvariantCulture, "Import of {0} from file system", MediaType.GetName(typeof(MediaType), mediaType));
		}

		public override string Description { get { return description; } }

		public override void Scan(PLProgress plProgress)
		{
			// will only be called if rootDirectory != null; however, I don't want to rewrite this class so i'll check
			if (string.IsNullOrEmpty(rootDirectory) || ! Directory.Exists(rootDirectory))
				return;

            IEnumerable<string> paths = FileSearcher.GetFiles(new DirectoryInfo(rootDirectory), "*.*", SearchOption.AllDirectories);

            // set progress bar max now that we know num files
			if (plProgress != null)
                plProgress.Total = paths.Count();

            // FileInfos are created lazily while iterating, so a path that makes the FileInfo
            // constructor throw is simply dropped rather than aborting the scan.
            ImportMediaList(PathToFileInfos(paths), false, plProgress);
		}

        private static IEnumerable<FileInfo> PathToFileInfos(IEnumerable<string> paths)
        {
            foreach (string path in paths) {
                FileInfo fileInfo = null;
                // Construction failures (bad characters, path too long) are swallowed here, which
                // means such files never reach progress reporting or counting.
                if (CommonFunctions.Try(new MethodDelegate(delegate() { fileInfo = new FileInfo(path); })))
                    yield return fileInfo;
            }
        }

        // called from iTunes contextual menu in Mac addon
        public static ICollection<MediaData> AddMediaDataFromFiles(ICollection<string> filePaths, IPLSessionFactory sessionFactory, bool overwriteDeleted, PLProgress plProgress)
        {
            FileSystemImporter fileSystemImporter = new FileSystemImporter(sessionFactory);
            return fileSystemImporter.ImportMediaList(FileInfoFromFiles(filePaths), overwriteDeleted, plProgress);
        }

        // called from the Notifier when a file is detected
        // can't call through generic ImportMediaList(IEnumerable<String> sourceIds...) or it'll smash albumList starting at 1
        public static MediaData AddMediaDataFromFile(string filePath, IMetadata metadata, IPLSessionFactory sessionFactory, bool overwriteDeleted, PLProgress plProgress)
        {
            FileSystemImporter fileSystemImporter = new FileSystemImporter(sessionFactory);

			ICollection<MediaData> importList = new List<MediaData>(), existingList = new List<MediaData>(), updateList = new List<MediaData>();
			List<IAlbumData> albumList = new List<IAlbumData>();

			using (IPLTransaction iPLTransaction = new PLTransaction(sessionFactory)) {
                // Index 0 is passed because only one file is handled; the album list starts empty
                // and is saved within the same transaction as the media entry.
                MediaData mediaData = fileSystemImporter.ImportMedia(new FileInfo(filePath), overwriteDeleted, iPLTransaction.Session, plProgress, 0, importList, updateList, existingList, albumList, metadata, iPLTransaction);

				// Nothing is saved for a skipped, cancelled or failed file, yet the transaction is
				// still committed, which keeps any deletion of a previously deleted entry done by
				// ImportMedia.
				if (mediaData != null) {
					AlbumDataAccess albumDataAccess = new AlbumDataAccess(sessionFactory);
					albumDataAccess.Save(albumList, iPLTransaction);
		
					IMediaDataAccess mediaDataAccess = new MediaDataAccess(sessionFactory);
					mediaDataAccess.SaveOrUpdate(mediaData, iPLTransaction);
				}
				iPLTransaction.Commit();

				return mediaData;
			}
        }

        // this doesn't use the GUID at all, but since we don't save the absolute path anywhere, your choices are iterate through all media (and check directory) or iterate through files in directory in the other method (also need last mod date, but nobody does this - not even iTunes)
        // called from iTunes contextual menu in Mac addon
        public static void DeleteMediaDataFromFiles(IEnumerable<string> filePaths, IPLSessionFactory sessionFactory)
        {
            IMediaDataAccess mediaDataAccess = new MediaDataAccess(sessionFactory);

            // get corresponding MediaDatas
            List<MediaData> mediaDataDeleteList = new List<MediaData>();
			foreach (String filePath in filePaths) {
				Uri uri = PLImporterUtil.MakeMediaDataUri(filePath);
				// Files with no library entry are silently ignored; the remaining ones are then
				// removed from disk as well as from the library.
				MediaData mediaData = mediaDataAccess.CheckForExisting<MediaData>(uri);
				if (mediaData != null)
					mediaDataDeleteList.Add(mediaData);
			}

            // delete taking into account playlists
            mediaDataAccess.Delete(mediaDataDeleteList, DeleteOption.RemoveFromDiskAndLibrary, null);
        }

        private static IEnumerable<FileInfo> FileInfoFromFiles(IEnumerable<string> filePaths)
        {
            foreach (string filePath in filePaths)
            {
                // Unlike PathToFileInfos, an invalid path here throws during enumeration and ends
                // the whole import.
                yield return new FileInfo(filePath);
            }
        }

        // return these so we can put them in playlist
        public ICollection<MediaData> ImportMediaList(IEnumerable<FileInfo> fileInfos, bool overwriteDeleted, PLProgress plProgress)
        {
            List<MediaData> importList = new List<MediaData>(), existingList = new List<MediaData>(), updateList = new List<MediaData>();
			List<IAlbumData> albumList = new List<IAlbumData>();

			using (ISession session = sessionFactory.OpenSession()) {
                int i = 0;

                foreach (FileInfo fileInfo in fileInfos) {
                    if (CommonFunctions.AppShutdown)
						throw new AppShutdownException();

                    MediaData mediaData = ImportMedia(fileInfo, overwriteDeleted, session, plProgress, i, importList, updateList, existingList, albumList, null, null);
                    if (mediaData != null)
                        allMedia[mediaData.Uri] = mediaData;

                    i++;
                }
            }

            // persist
            using (new TimeLogger("Save/update imported files")) {   // time is glaring!
                // A cancel before saving returns an empty collection, while a cancel detected
                // inside HandleProgress returns null, so callers must handle both.
                if (plProgress != null && plProgress.Cancel)
                    return new Collection<MediaData>();

                // A negative index asks HandleProgress to report the final position, filling the
                // progress bar to Total before the save starts.
                if (!HandleProgress(plProgress, null, -1))
                    return null;

				PLImporterUtil.AddMediaLists(sessionFactory, importList, updateList, albumList, fixMetadata);
            }

            // Unchanged, updated and newly imported entries are returned together so the caller
            // can add all of them to a playlist.
            existingList.AddRange(updateList);
            existingList.AddRange(importList);
            return existingList;
        }

        private MediaData ImportMedia(FileInfo fileInfo, bool overwriteDeleted, ISession session, PLProgress plProgress, int currentIndex,
		          ICollection<MediaData> importList, ICollection<MediaData> updateList, ICollection<MediaData> existingList, List<IAlbumData> albumList, IMetadata sourceMetadata, IPLTransaction transaction)
        {
            if (plProgress != null && plProgress.Cancel)
                return null;

            if (CommonFunctions.AppShutdown)
                throw new AppShutdownException();

            // The lock is static, so every importer instance in the process runs this body one
            // file at a time, and two imports on different threads cannot interleave their
            // GetExisting checks and list updates for the same file.
            lock (importMediaLock)  // ok, this syncs the local thread threads
            try {
                if (!HandleProgress(plProgress, fileInfo, currentIndex))
                    return null;

                // ignore non-media files ("iTunes 7 Library.itl") as well as items in iTunesPath if mediaTypeToAdd == audio
                MediaType fileMediaType = MetadataUtil.MediaTypeFromFile(fileInfo.FullName);
                if (fileMediaType == MediaType.None)
                    return null;
                if (SkipFile(fileInfo.FullName, fileMediaType, mediaType))
                    return null;

                // see if we already have it
                Uri uri = PLImporterUtil.MakeMediaDataUri(fileInfo.FullName);
                MediaData mediaData = GetExisting(uri, session);
                bool wasDeleted = mediaData != null && mediaData.Deleted;
                // An entry the user deleted stays deleted unless overwriteDeleted is set, so
                // rescanning a folder does not bring it back.
                if (wasDeleted && !overwriteDeleted)
                    return null;

                // we want a completely fresh start with wasDeleted
                if (wasDeleted) {
                    // The old entry is removed completely so that the file is re-added as a new
                    // entry with a new ApplicationId and added date. A caller's transaction already
                    // holds the library's write lock, so the entry (in no playlist since its delete)
                    // is removed in it, before the new entry of the same Uri is inserted.
                    if (transaction != null) {
                        MediaDataAccess.Delete(mediaData, DeleteOption.RemoveFromDiskAndLibrary, transaction);
                        session.Flush();
                    } else
                        mediaDataAccess.Delete(mediaData, DeleteOption.RemoveFromDiskAndLibrary);
                    mediaData = null;
				}

                // get existing or create new one
                MediaData sourceMediaData = MakeMediaData(fileInfo, fileMediaType, uri);
                if (mediaData != null) {
                    // dataLibrary already exists
                    // save for removing dead albums later
                    if (PLImporterUtil.BaseMediaSame(mediaData, sourceMediaData)) {
                        existingList.Add(mediaData);
                    } else {
                        PLImporterUtil.CopyBaseMedia(mediaData, sourceMediaData);
                        updateList.Add(mediaData);
                    }
                    if (updatedMedia != null)
                        updatedMedia[mediaData.Uri] = mediaData;
					// From here on the stored entry, not the freshly built one, gets album data
					// and is returned, so its identity is kept.
					sourceMediaData = mediaData;
                } else if (sourceMediaData.Type == MediaType.Audio && sourceMediaData.Protected) {
                    // doesn't delete anything: we don't delete the Mp3 files if user had an iTunes library and then liberated the purchased music
                    MediaData iTunesData = iTunesImporter.IsAlreadyLiberated(mediaDataAccess, session, sourceMediaData);
                    if (iTunesData != null) {
                        // The earlier converted entry is pointed at this protected file's location
                        // and updated instead of adding a duplicate.
                        iTunesData.Uri = sourceMediaData.Uri;
                        updateList.Add(iTunesData);
                        if (updatedMedia != null)
                            updatedMedia[iTunesData.Uri] = iTunesData;
						sourceMediaData = iTunesData;
                    } else {
                        importList.Add(sourceMediaData);
                        if (importedMedia != null)
                            importedMedia[sourceMediaData.Uri] = sourceMediaData;
                    }
                } else {
                    importList.Add(sourceMediaData);
                    if (importedMedia != null)
                        importedMedia[sourceMediaData.Uri] = sourceMediaData;
                }

                // set album art and also collect new album artist info in albumList
                InitAlbumData(session, sourceMediaData, albumList, sourceMetadata);

				return sourceMediaData;
            } catch (Exception exception) {
                ErrorLog.Default.WriteError(exception, "CreateMediaDataFromFiles 1");
                return null;
            }
        }

        private bool SkipFile(string filePath, MediaType fileMediaType, MediaType mediaTypeToAdd)
        {
            // Only audio imports filter anything; photos are skipped just when importing audio,
            // because they are album art rather than pictures.
            if (mediaTypeToAdd != MediaType.Audio)
                return false;
            if (fileMediaType != MediaType.Photo)
                return false;
            // Both sides are upper-cased invariantly, so the prefix test ignores case; iTunesPath
            // is upper-cased only in the list-based constructor, leaving it null for folder scans.
            if (!string.IsNullOrEmpty(iTunesPath) && filePath.ToUpperInvariant().StartsWith(iTunesPath))
                return true;

            // also skip Windows Media Player album art and folder.jpg
            string fileName = Path.GetFileName(filePath).ToUpperInvariant();
            // Matches names such as AlbumArtSmall.jpg or AlbumArt_{...}_Large.jpg, and exactly
            // Folder.jpg in any case.
            return fileName.StartsWith("ALBUMART") || fileName == "FOLDER.JPG";
        }

        private static bool HandleProgress(PLProgress plProgress, FileSystemInfo fileInfo, int currentIndex)
        {
            if (plProgress != null) {
                // For example, with Total 250 and index -1, progress is reported as 250 of 250.
                if (currentIndex < 0)
                    currentIndex = plProgress.Total;

                // FileName only goes in statusLabel
                plProgress.OnProgress((fileInfo == null ? null : fileInfo.FullName), currentIndex);

                if (plProgress.Cancel)
                    return false;
            }
            return true;
        }

        // set modificationDate so that if we add something to library again,
        // LastModifiedDate != ModificationDate and we check for duplicates
        private MediaData MakeMediaData(FileInfo fileInfo, MediaType mediaType, Uri location)
        {
            // ApplicationId takes the form "File." followed by a new GUID, so it is unique for
            // each call; the static lock keeps concurrent imports from clashing.
            return new MediaData {
                Type = mediaType,
                Protected = PathUtility.IsProtected(fileInfo.Name),
                Size = fileInfo.Length,
                ModificationDate = PLImporterUtil.GetDBModificationDate(fileInfo),
                AddedDate = DateTime.Now,
                Deleted = false,
                Uri = location.ToString(),
                Metadata = null,
                ApplicationId = string.Format("File.{0}", Guid.NewGuid())
            };
        }
    }
}
