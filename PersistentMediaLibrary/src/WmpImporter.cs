/*
 * Imports the Windows Media Player library into the persistent library through the WMPLib COM
 * object and NHibernate sessions. ImportMediaList walks every WMP media item, turns each into a
 * new or changed MediaData via ImportMedia, and saves them in one batch at the end.
 * ImportPlaylists walks WMP's playlists, gives each a unique import id, and rebuilds a
 * PlaylistData for each, storing any referenced media that is not yet known. Both passes share the
 * base class's allMedia, updatedMedia and importedMedia dictionaries, and both stop by throwing on
 * app shutdown or, when a progress object is given, on cancel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Solbenex.Components.Common;
using NHibernate;
using WMPLib;
using MediaType = Solbenex.Components.Common.MediaType;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// Windows Media Player Media Importer
    /// </summary>
    public class WmpImporter : MediaImporterBase
    {
        private const string description = "Import from WMP";
        private readonly WindowsMediaPlayer windowsMediaPlayer;

        /// <summary>
        /// Constructor
        /// </summary>
        public WmpImporter(IPLSessionFactory sessionFactory, IDictionary<string, MediaData> allMedia,
                           IDictionary<string, MediaData> updatedMedia, IDictionary<string, MediaData> importedMedia,
                           IDictionary<string, IAlbumData> allAlbums) :
                           base(sessionFactory, allMedia, updatedMedia, importedMedia, allAlbums, true)
        {
            // A single COM player instance is created here and reused by every import pass.
            windowsMediaPlayer = new WindowsMediaPlayerClass();
        }

        public override string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Compares the stored playlist date with WMP's AcquisitionTime and returns
        /// dbDate.CompareTo's result, which is negative when the stored date is older. An empty or
        /// unparseable AcquisitionTime leaves wmpDate at DateTime.MinValue, so any stored date
        /// compares equal or greater and the result is never negative.
        /// </summary>
        private int CompareModDates(IPlaylistData dtPlaylist, IWMPPlaylist wmpPlaylist)
        {
            DateTime dbDate = dtPlaylist.ModifiedDate;

            string wmpMetaVal = wmpPlaylist.getItemInfo("AcquisitionTime");
            DateTime wmpDate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(wmpMetaVal) &&
                !DateTime.TryParse(wmpMetaVal, out wmpDate))
            {
                ErrorLog.Default.WriteWarning("Unable to parse AcquisitionTime from WMP Playlist " +
                                              wmpPlaylist.name);
            }

            string wmpSource = wmpPlaylist.getItemInfo("SourceURL");
            Uri sourceUri;
            // A SourceURL that is not an absolute URI only produces a warning, and the comparison
            // still goes ahead.
            if (Uri.TryCreate(wmpSource, UriKind.Absolute, out sourceUri))
            {
                string path = sourceUri.AbsolutePath;
                File.GetLastWriteTime(path);
            }
            else
            {
                ErrorLog.Default.WriteWarning("Unable to locate file backing WMP Playlist " +
                                              wmpPlaylist.name);
            }

            return dbDate.CompareTo(wmpDate);
        }

        protected override void ImportPlaylists(bool initialImport, PLProgress plProgress,
                                                OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist)
        {
            // Tracks the import ids handed out in this pass, so two WMP playlists with the same
            // name get different ids.
            IDictionary<string, PlaylistData> allPlaylists = new Dictionary<string, PlaylistData>();

            IWMPPlaylistArray wmpPlaylists = windowsMediaPlayer.playlistCollection.getAll();
            if (plProgress != null) plProgress.Total = wmpPlaylists.count;
            for (int i = 0; i < wmpPlaylists.count; i++)
            {
                // Shutdown and cancel are checked once per playlist and leave this method as
                // exceptions, because these checks sit outside the try blocks.
                if (CommonFunctions.AppShutdown)
                {
                    throw new AppShutdownException();
                }
                if (plProgress != null && plProgress.Cancel)
                {
                    throw new CancelException();
                }

                IWMPPlaylist wmpPlaylist = null;
                try
                {
                    wmpPlaylist = wmpPlaylists.Item(i);
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "Skipping import of WMP playlist");
                    continue;
                }

                if (SkipPlayList(wmpPlaylist))
                {
                    continue;
                }

                string playlistImportId;
                int dupeCount = 1;
                // Tries duplicate counts 1, 2 and so on until an unused id comes up. For a second
                // playlist named like an earlier one, count 1 is already taken, so it gets the id
                // built with count 2.
                do
                {
                    playlistImportId = PLImporterUtil.MakePlaylistImportId(PLImporterID.WMP, dupeCount++, wmpPlaylist.name);
                } while (allPlaylists.ContainsKey(playlistImportId));
                allPlaylists[playlistImportId] = null;

                try
                {
                    if (plProgress != null) plProgress.OnProgress(wmpPlaylist.name, i + 1);
                    PlaylistData playlistData = ImportPlaylist(wmpPlaylist, playlistImportId, initialImport,
                                                               overwriteModifiedPlaylist);
                    // Every id is reserved above, so skipped or failed playlists keep their id
                    // and a later duplicate gets its own.
                    if (playlistData != null) allPlaylists[playlistImportId] = playlistData;
                }
                catch (Exception ex)
                {
                    // Errors from one playlist are logged and the loop moves on. An
                    // AppShutdownException thrown inside ImportPlaylist is also caught here, and
                    // the check at the top of the next pass throws it again.
                    ErrorLog.Default.WriteError(ex, "ImportPlaylists");
                }
            }
        }

        /// <summary>
        /// Builds the PlaylistData for one WMP playlist within a single session. It returns null
        /// when an existing record is left alone or saving fails. Media not yet stored is imported
        /// and committed at once, one transaction per item, so the playlist can reference it.
        /// </summary>
        private PlaylistData ImportPlaylist(IWMPPlaylist wmpPlaylist, string importId,
                                            bool initialImport,
                                            OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist)
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                PlaylistData dtPlaylist = playlistDataAccess.GetByImportId(importId);
                if (dtPlaylist == null)
                {
                    // new playlist - create DT object
                    dtPlaylist = new PlaylistData
                                 {
                                     Name = wmpPlaylist.name,
                                     ImportId = importId,
                                 };
                }
                else
                {
                    // Existing records are left untouched when they are podcasts, when this is the
                    // initial import and they were already imported, or when
                    // PlaylistHasBeenModified reports a change.
                    if (dtPlaylist is Podcast || (initialImport && dtPlaylist.Imported) || PlaylistHasBeenModified(dtPlaylist))
                    {
                        return null;
                    }
                }
                // The entry list is rebuilt from WMP each time, so items removed in WMP drop out
                // of the stored playlist.
                dtPlaylist.MediaDataList.Clear();
                // Acts as a set of URIs already added, so an item that appears twice in the WMP
                // playlist is kept once, at its first position.
                var setOfUris = new Dictionary<Uri, bool>(wmpPlaylist.count);
                for (int i = 0; i < wmpPlaylist.count; ++i)
                {
                    if (CommonFunctions.AppShutdown)
                    {
                        throw new AppShutdownException();
                    }

                    IWMPMedia wmpMedia = wmpPlaylist[i];
                    string url = wmpMedia.sourceURL;

                    if (string.IsNullOrEmpty(url)) continue;
                    try
                    {
                        Uri uri = PLImporterUtil.MakeMediaDataUri(url);
                        // Only local files that exist right now are taken; other URIs and missing
                        // files are skipped.
                        if (!uri.IsFile || !File.Exists(uri.LocalPath))
                        {
                            continue;
                        }
                        if (setOfUris.ContainsKey(uri))
                        {
                            continue;
                        }
                        setOfUris[uri] = true; //Ignore duplicates
                        
                        MediaData dtMedia = GetExisting(uri, session);
                        if (dtMedia == null)
                        {
                            // Null lists keep the result out of the batch save, so it is saved
                            // right below instead.
                            dtMedia = ImportMedia(wmpMedia, uri, session, null, null, null);
                            if (dtMedia != null)
                            {
                                using (IPLTransaction tx = new PLTransaction(session))
                                {
                                    // The album is saved before the media that refers to it,
                                    // within the same transaction.
                                    if (dtMedia.AlbumData != null)
                                    {
                                        albumDataAccess.SaveOrUpdate(dtMedia.AlbumData, tx);
                                    }
                                    mediaDataAccess.SaveOrUpdate(dtMedia, tx);
                                    tx.Commit();
                                }
                                // Keeps the shared allMedia map in step with what was just stored,
                                // for the rest of the import.
                                allMedia[dtMedia.Uri] = dtMedia;
                            }
                        }
                        if (dtMedia != null) dtPlaylist.MediaDataList.Add(dtMedia);
                    }
                    catch (Exception ex)
                    {
                        // A failing item is logged and left out, and the rest of the playlist
                        // still imports.
                        ErrorLog.Default.WriteError(ex, "ImportPlaylist: media");
                    }
                }
                return ImportPlaylist(dtPlaylist, session);
            }
        }

        /// <summary>
        /// Saves the rebuilt playlist, marking it imported as of now, or deletes it when no usable
        /// entries remain, for example when every file is missing. Any error is logged and turns
        /// the result into null.
        /// </summary>
        private PlaylistData ImportPlaylist(PlaylistData playlistData, ISession session)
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
        /// Skips playlists with no items and those whose PlaylistType is "Auto". A missing type
        /// compares unequal, so it does not cause a skip.
        /// </summary>
        private static bool SkipPlayList(IWMPPlaylist wmpPlaylist)
        {
            string type = wmpPlaylist.getItemInfo("PlaylistType");
            return wmpPlaylist.count <= 0 ||
                   String.Equals(type, "Auto", StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Walks every item in WMP's library, collecting new media, changed media and albums in
        /// lists that are saved together after the read session is closed.
        /// </summary>
        protected override void ImportMediaList(PLProgress plProgress)
        {
            IWMPMediaCollection wmpMediaLibrary = windowsMediaPlayer.mediaCollection;
            IWMPPlaylist wmpAllMedia = wmpMediaLibrary.getAll();
            if (plProgress != null) plProgress.Total = wmpAllMedia.count;
            int fileCount = 0;
            IList<MediaData> importedList = new List<MediaData>();
            IList<MediaData> updatedList = new List<MediaData>();
            IList<IAlbumData> albumList = new List<IAlbumData>();
            using (ISession session = sessionFactory.OpenSession())
            {
                for (int i = 0; i < wmpAllMedia.count; ++i)
                {
                    // Counted before any skip, so the progress number follows the position in
                    // WMP's list even when items are skipped.
                    fileCount++;
                    if (CommonFunctions.AppShutdown)
                    {
                        throw new AppShutdownException();
                    }
                    if (plProgress != null && plProgress.Cancel)
                    {
                        throw new CancelException();
                    }

                    IWMPMedia wmpMedia = wmpAllMedia[i];
                    string url = wmpMedia.sourceURL;
                    if (string.IsNullOrEmpty(url)) continue;

                    try
                    {
                        Uri mediaFile = PLImporterUtil.MakeMediaDataUri(wmpMedia.sourceURL);
                        if (!mediaFile.IsFile || !File.Exists(mediaFile.LocalPath))
                        {
                            continue;
                        }
                        if (plProgress != null) plProgress.OnProgress(mediaFile.LocalPath, fileCount);
                        // Unchanged media comes back null and is not put into allMedia here;
                        // ImportMedia records it in updatedMedia instead.
                        MediaData media = ImportMedia(wmpMedia, mediaFile, session, importedList, updatedList, albumList);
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
            using (new TimeLogger("Save/update WMP imported media"))
            {
                PLImporterUtil.AddMediaLists(sessionFactory, importedList, updatedList, albumList, fixMetadata);
            }
        }

        /// <summary>
        /// Builds a candidate MediaData from the file and the WMP attributes. It returns null for
        /// an unknown type, a stored record marked Deleted, missing local file info, or a stored
        /// record that matches the candidate. Otherwise it returns either the stored record
        /// carrying the new values or the new candidate, after queuing it in the given lists (which
        /// may be null) and in the shared dictionaries.
        /// </summary>
        private MediaData ImportMedia(IWMPMedia wmpMedia, Uri location, ISession session,
                                      ICollection<MediaData> importList,
                                      ICollection<MediaData> updateList, ICollection<IAlbumData> albumList)
        {
            MediaType type = ExtractMediaType(wmpMedia);
            if (type == MediaType.None) return null;

            MediaData dbMedia = GetExisting(location, session);
            // A stored record marked Deleted is not revived by a re-import.
            if (dbMedia != null && dbMedia.Deleted) return null;
            FileInfo fi = PLImporterUtil.GetLocalFileInfo(location);
            if (fi == null) return null;

            MediaData dtMedia = new MediaData();
            dtMedia.Uri = location.ToString();
            dtMedia.Type = type;
            dtMedia.Protected = PathUtility.IsProtected(fi.Name);
            dtMedia.Size = fi.Length;
            dtMedia.AddedDate = PLImporterUtil.GetDBModificationDate(DateTime.Now);
            dtMedia.Deleted = false;
            dtMedia.ModificationDate = PLImporterUtil.GetDBModificationDate(fi);
            // Photos keep a PlayCount of 0.
            if (type == MediaType.Audio || type == MediaType.Video)
            {
                dtMedia.PlayCount = ExtractIntAttribute(wmpMedia, "UserPlayCount");
            }
            dtMedia.Rating = ExtractIntAttribute(wmpMedia, "UserRating");
            dtMedia.LastPlayPosition = 0;
            dtMedia.LastPlayDate = PLImporterUtil.GetDBModificationDate(DateTime.MinValue);
            // Each call makes a new GUID, giving "WMP." followed by 32 hex digits in hyphenated
            // groups.
            dtMedia.ApplicationId = string.Format("WMP.{0}", Guid.NewGuid());
            if (dbMedia != null)
            {
                //See if the media has changed since the last import
                if (PLImporterUtil.BaseMediaSame(dbMedia, dtMedia) &&
                    PLImporterUtil.MutableMetadataSame(dbMedia, dtMedia))
                {
                    // Unchanged items are still recorded in updatedMedia, and returning null keeps
                    // them out of the save lists.
                    if (updatedMedia != null) updatedMedia[dbMedia.Uri] = dbMedia;
                    return null;
                }

                PLImporterUtil.CopyBaseMedia(dbMedia, dtMedia);
                PLImporterUtil.CopyMutableMetadata(dbMedia, dtMedia);
                dbMedia.Metadata = dtMedia.Metadata;
                // From here on the stored record is used, so its Id and its identity in the
                // session carry over to the update.
                dtMedia = dbMedia;

                if (updateList != null) updateList.Add(dbMedia);
                if (updatedMedia != null) updatedMedia[dbMedia.Uri] = dbMedia;
            }
            else
            {
                if ( (importList != null) ) importList.Add(dtMedia);
                if ( (importedMedia != null) ) importedMedia[dtMedia.Uri] = dtMedia;
            }
            // Called for new and changed media alike; when called from ImportPlaylist, albumList
            // is null.
            InitAlbumData(session, dtMedia, albumList, null);
            
            return dtMedia;
        }

        /// <summary>
        /// Maps WMP's MediaType attribute to the library's type. Any other value, including null,
        /// gives None and makes ImportMedia skip the item.
        /// </summary>
        private static MediaType ExtractMediaType(IWMPMedia media)
        {
            string typeStr = media.getItemInfo("MediaType");
            switch (typeStr)
            {
                case "audio":
                    return MediaType.Audio;
                case "photo":
                    return MediaType.Photo;
                case "video":
                    return MediaType.Video;
                default:
                    return MediaType.None;
            }
        }

        /// <summary>
        /// Parses an attribute with the current culture's number format and returns 0 when parsing
        /// fails. For example, "5" gives 5 and an empty value gives 0.
        /// </summary>
        private static int ExtractIntAttribute(IWMPMedia wmpMedia, string key)
        {
            string attr = wmpMedia.getItemInfo(key);
            int num;
            NumberFormatInfo provider = CultureInfo.CurrentCulture.NumberFormat;
            Int32.TryParse(attr, NumberStyles.Number, provider, out num);
            return num;
        }
    }
}
