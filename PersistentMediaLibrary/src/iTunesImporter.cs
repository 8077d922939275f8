using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.Components.iTunes;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// iTunes Media Importer: reads the iTunes library (the live player or its library XML file,
    /// through LibraryRelay) and brings its tracks and playlists into the library.
    /// </summary>
    public class iTunesImporter : MediaImporterBase
    {
        private const string description = "Import from iTunes";

        /// <summary>
        /// Prefix of the ApplicationId of media imported from iTunes, followed by the track's
        /// persistent ID.
        /// </summary>
        private const string applicationIdPrefix = "itunes.";

        /// <summary>
        /// Protected media already in the library, keyed by ApplicationId, so a purchased track is
        /// matched even after its file moved.
        /// </summary>
        private readonly IDictionary<string, MediaData> protectedMedia;

        public iTunesImporter(IPLSessionFactory sessionFactory, IDictionary<string, MediaData> allMedia,
                              IDictionary<string, MediaData> updatedMedia, IDictionary<string, MediaData> importedMedia,
                              IDictionary<string, MediaData> protectedMedia, IDictionary<string, IAlbumData> allAlbums) :
                              base(sessionFactory, allMedia, updatedMedia, importedMedia, allAlbums, true)
        {
            this.protectedMedia = protectedMedia ?? new Dictionary<string, MediaData>();
        }

        public override string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Import id of an iTunes playlist: "ITunes." and the playlist's persistent ID, which stays
        /// the same when the playlist is renamed.
        /// </summary>
        public static string MakeImportId(IPlaylist playlist)
        {
            return string.Format("{0}.{1}", PLImporterID.ITunes, playlist.PersistentID);
        }

        /// <summary>
        /// The iTunes folder (where the library file, and the album art iTunes keeps, live), or
        /// null when no library file is known.
        /// </summary>
        public static string GetiTunesPath(LibraryRelay library)
        {
            string libraryXmlPath = library.LibraryXmlPath;
            return string.IsNullOrEmpty(libraryXmlPath) ? null : Path.GetDirectoryName(libraryXmlPath);
        }

        /// <summary>
        /// The artwork iTunes keeps for the track with this persistent ID, or null when there is
        /// none. The iTunes library (ITrack) gives no access to artwork, so callers fall back to the
        /// artwork in the file's own tags.
        /// </summary>
        public static Thumbnail CreateThumbnail(string persistentId)
        {
            return null;
        }

        /// <summary>
        /// Finds the library entry a protected file was imported under before it moved: a record
        /// marked deleted with the same file name, size and protection. Null when there is none.
        /// </summary>
        public static MediaData IsAlreadyLiberated(IMediaDataAccess mediaDataAccess, ISession session, MediaData mediaData)
        {
            string fileName = mediaData.Uri.Substring(mediaData.Uri.LastIndexOf('/') + 1);
            if (string.IsNullOrEmpty(fileName))
                return null;
            IList<MediaData> matches = mediaDataAccess.GetDeletedMedia<MediaData>(session, fileName, mediaData.Size, mediaData.Protected);
            return matches.Count > 0 ? matches[0] : null;
        }

        /// <summary>
        /// True when an iTunes library can be read: it is installed and loaded without error.
        /// </summary>
        public override bool CanImport()
        {
            using (var library = new LibraryRelay())
            {
                return library.Installed && !library.LoadError;
            }
        }

        /// <summary>
        /// Rewrites the import ids of the stored iTunes playlists to the current form, matching each
        /// to its iTunes playlist by the last part of its id (persistent ID or ID). Every changed id
        /// is recorded in idMap, old to new; entries that pointed at the old id are carried over.
        /// </summary>
        public void UpdatePlaylistIds(Dictionary<string, string> idMap)
        {
            if (!CanImport())
                return;

            using (var library = new LibraryRelay())
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
            {
                List<IPlaylist> iTunesPlaylists = library.GetPlaylists();
                foreach (PlaylistData playlistData in playlistDataAccess.GetITunesPlaylists(transaction.Session))
                {
                    string oldId = playlistData.ImportId;
                    string lastPart = PLImporterUtil.GetLastPartOfImportId(oldId);
                    IPlaylist iTunesPlaylist = iTunesPlaylists.Find(p => p.PersistentID == lastPart || p.ID == lastPart);
                    if (iTunesPlaylist == null)
                        continue;

                    string newId = MakeImportId(iTunesPlaylist);
                    if (newId == oldId)
                        continue;

                    foreach (string key in new List<string>(idMap.Keys))
                    {
                        if (idMap[key] == oldId)
                            idMap[key] = newId;
                    }
                    idMap[oldId] = newId;
                    playlistData.ImportId = newId;
                    transaction.Session.SaveOrUpdate(playlistData);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Each user playlist of iTunes (not the library, folders, built-in or smart lists) is
        /// imported in its own session, so a failure in one is logged and the loop moves on. A
        /// stored playlist changed since its import is only overwritten when
        /// overwriteModifiedPlaylist agrees.
        /// </summary>
        protected override void ImportPlaylists(bool initialImport, PLProgress plProgress,
                                                OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist)
        {
            if (!CanImport())
                return;

            using (var library = new LibraryRelay())
            {
                List<IPlaylist> playlists = library.GetPlaylists();
                if (plProgress != null) plProgress.Total = playlists.Count;
                for (int i = 0; i < playlists.Count; i++)
                {
                    if (CommonFunctions.AppShutdown)
                    {
                        throw new AppShutdownException();
                    }
                    if (plProgress != null && plProgress.Cancel)
                    {
                        throw new CancelException();
                    }

                    IPlaylist playlist = playlists[i];
                    if (SkipPlaylist(playlist))
                    {
                        continue;
                    }

                    try
                    {
                        if (plProgress != null) plProgress.OnProgress(playlist.Name, i + 1);
                        ImportPlaylist(playlist, initialImport, overwriteModifiedPlaylist);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "ImportPlaylists");
                    }
                }
            }
        }

        private static bool SkipPlaylist(IPlaylist playlist)
        {
            return playlist.IsMaster || playlist.IsFolder || playlist.IsMusic || playlist.IsPodcasts || playlist.IsSmart;
        }

        /// <summary>
        /// Rebuilds the stored playlist's track list from iTunes. Returns null when the stored copy
        /// is left alone: it is a podcast, it was already imported during an initial import, or it
        /// was changed locally and may not be overwritten.
        /// </summary>
        private PlaylistData ImportPlaylist(IPlaylist playlist, bool initialImport,
                                            OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist)
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                string importId = MakeImportId(playlist);
                PlaylistData dtPlaylist = playlistDataAccess.GetByImportId(importId, session);
                if (dtPlaylist == null)
                {
                    dtPlaylist = new PlaylistData
                                 {
                                     Name = playlist.Name,
                                     ImportId = importId,
                                 };
                }
                else
                {
                    if (dtPlaylist is Podcast || (initialImport && dtPlaylist.Imported))
                    {
                        return null;
                    }
                    if (PlaylistHasBeenModified(dtPlaylist)
                        && (overwriteModifiedPlaylist == null || !overwriteModifiedPlaylist(dtPlaylist)))
                    {
                        return null;
                    }
                    dtPlaylist.Name = playlist.Name;
                }

                dtPlaylist.MediaDataList.Clear();
                var setOfUris = new Dictionary<Uri, bool>();
                foreach (ITrack track in playlist.GetTracks())
                {
                    if (CommonFunctions.AppShutdown)
                    {
                        throw new AppShutdownException();
                    }

                    string location = track.Location;
                    if (string.IsNullOrEmpty(location)) continue;
                    try
                    {
                        Uri uri = PLImporterUtil.MakeMediaDataUri(location);
                        if (!uri.IsFile || !File.Exists(uri.LocalPath) || setOfUris.ContainsKey(uri))
                        {
                            continue;
                        }
                        setOfUris[uri] = true;

                        MediaData dtMedia = GetExisting(uri, session);
                        if (dtMedia == null)
                        {
                            dtMedia = ImportMedia(track, uri, session, null, null, null);
                            if (dtMedia != null)
                            {
                                using (IPLTransaction tx = new PLTransaction(session))
                                {
                                    if (dtMedia.AlbumData != null)
                                    {
                                        albumDataAccess.SaveOrUpdate(dtMedia.AlbumData, tx);
                                    }
                                    mediaDataAccess.SaveOrUpdate(dtMedia, tx);
                                    tx.Commit();
                                }
                                allMedia[dtMedia.Uri] = dtMedia;
                            }
                        }
                        // Media the user deleted stays out of the playlist.
                        if (dtMedia != null && !dtMedia.Deleted) dtPlaylist.MediaDataList.Add(dtMedia);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "ImportPlaylist: media");
                    }
                }
                return SavePlaylist(dtPlaylist, session);
            }
        }

        /// <summary>
        /// An empty playlist is deleted rather than stored. A stored one is marked imported now.
        /// </summary>
        private PlaylistData SavePlaylist(PlaylistData playlistData, ISession session)
        {
            try
            {
                using (IPLTransaction tx = new PLTransaction(session))
                {
                    if (playlistData.MediaDataList.Count == 0)
                        playlistDataAccess.Delete(playlistData, tx);
                    else
                    {
                        playlistData.Imported = true;
                        playlistData.ImportedDate = DateTime.Now;
                        playlistDataAccess.SaveOrUpdate(playlistData, tx);
                    }
                    tx.Commit();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "ImportPlaylist: playlist");
                playlistData = null;
            }
            return playlistData;
        }

        /// <summary>
        /// Walks every track of the iTunes library in one session and collects new, changed and
        /// album records, which are written in one batch after the loop.
        /// </summary>
        protected override void ImportMediaList(PLProgress plProgress)
        {
            IList<MediaData> importedList = new List<MediaData>();
            IList<MediaData> updatedList = new List<MediaData>();
            IList<IAlbumData> albumList = new List<IAlbumData>();
            using (var library = new LibraryRelay())
            {
                List<ITrack> tracks = library.GetMasterPlaylist().GetTracks();
                if (plProgress != null) plProgress.Total = tracks.Count;
                using (ISession session = sessionFactory.OpenSession())
                {
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        if (CommonFunctions.AppShutdown)
                        {
                            throw new AppShutdownException();
                        }
                        if (plProgress != null && plProgress.Cancel)
                        {
                            throw new CancelException();
                        }

                        ITrack track = tracks[i];
                        string location = track.Location;
                        if (string.IsNullOrEmpty(location)) continue;
                        try
                        {
                            Uri uri = PLImporterUtil.MakeMediaDataUri(location);
                            if (!uri.IsFile || !File.Exists(uri.LocalPath))
                            {
                                continue;
                            }
                            if (plProgress != null) plProgress.OnProgress(uri.LocalPath, i + 1);
                            MediaData media = ImportMedia(track, uri, session, importedList, updatedList, albumList);
                            if (media != null)
                            {
                                allMedia[media.Uri] = media;
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.Default.WriteError(ex, "ImportMediaList");
                        }
                    }
                }
            }
            using (new TimeLogger("Save/update iTunes imported media"))
            {
                PLImporterUtil.AddMediaLists(sessionFactory, importedList, updatedList, albumList, fixMetadata);
            }
        }

        /// <summary>
        /// Builds a record from the iTunes track and its file, then returns it as new media or
        /// merges it into the stored one. Returns null for files of no media type and for media
        /// the user deleted; an unchanged stored record is returned as it is. The lists may be
        /// null, as in the playlist path, which saves directly.
        /// </summary>
        private MediaData ImportMedia(ITrack track, Uri location, ISession session,
                                      ICollection<MediaData> importList,
                                      ICollection<MediaData> updateList, ICollection<IAlbumData> albumList)
        {
            FileInfo fi = PLImporterUtil.GetLocalFileInfo(location);
            if (fi == null) return null;

            MediaType type = track.VideoKind != VideoKind.None
                                 ? MediaType.Video
                                 : ITunesUtil.iTunesTrackKindToMediaType(track.Kind ?? string.Empty);
            if (type == MediaType.None)
                type = MetadataUtil.MediaTypeFromFile(fi.Name);
            if (type == MediaType.None) return null;

            string applicationId = applicationIdPrefix + track.PersistentID;
            MediaData dbMedia = GetExisting(location, session);
            if (dbMedia == null && track.Protected)
                protectedMedia.TryGetValue(applicationId, out dbMedia);
            if (dbMedia != null && dbMedia.Deleted) return null;

            var dtMedia = new MediaData
                          {
                              Uri = location.ToString(),
                              Type = type,
                              Protected = track.Protected || PathUtility.IsProtected(fi.Name),
                              Size = fi.Length,
                              AddedDate = PLImporterUtil.GetDBModificationDate(track.AddedDate == DateTime.MinValue ? DateTime.Now : track.AddedDate),
                              Deleted = false,
                              ModificationDate = PLImporterUtil.GetDBModificationDate(fi),
                              PlayCount = track.PlayCount,
                              SkipCount = track.SkipCount,
                              Rating = track.Rating,
                              LastPlayPosition = 0,
                              LastPlayDate = PLImporterUtil.GetDBModificationDate(track.PlayDate),
                              ApplicationId = applicationId,
                              Metadata = PLImporterUtil.IMetadataToMetaData(ITunesUtil.iTunesTrackToMetadata(track), type),
                          };
            if (dbMedia != null)
            {
                if (PLImporterUtil.BaseMediaSame(dbMedia, dtMedia) &&
                    PLImporterUtil.MutableMetadataSame(dbMedia, dtMedia))
                {
                    if (updatedMedia != null) updatedMedia[dbMedia.Uri] = dbMedia;
                    return dbMedia;
                }

                PLImporterUtil.CopyBaseMedia(dbMedia, dtMedia);
                PLImporterUtil.CopyMutableMetadata(dbMedia, dtMedia);
                dbMedia.Metadata = dtMedia.Metadata;
                dtMedia = dbMedia;

                if (updateList != null) updateList.Add(dbMedia);
                if (updatedMedia != null) updatedMedia[dbMedia.Uri] = dbMedia;
            }
            else
            {
                if (importList != null) importList.Add(dtMedia);
                if (importedMedia != null) importedMedia[dtMedia.Uri] = dtMedia;
            }
            InitAlbumData(session, dtMedia, albumList, null);

            return dtMedia;
        }
    }
}
