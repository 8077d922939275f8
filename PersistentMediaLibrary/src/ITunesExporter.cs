/*
 * Pushes playlists and media from the local library into iTunes and writes the resulting iTunes
 * ids back to the stored playlists. The constructor opens an iTunes library relay, locks it into
 * its COM state and caches the existing iTunes playlists by persistent id; every export then looks
 * up its target in that cache. The public export and migrate methods all go through the private
 * ExportPlaylist, which adds the files to the iTunes master playlist, copies play metadata, backs
 * up an existing iTunes playlist and replaces its tracks. Dispose releases the relay lock, so the
 * object should be disposed once exporting is done.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.iTunes;
using System.IO;
using Solbenex.Components.Common;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary {
    public class ITunesExporter : IPLExporter, IDisposable {
		#region Fields

        private readonly IPlaylistDataAccess playlistAccess;
        private readonly IMediaDataAccess mediaAccess;
        private LibraryRelay iTunesLibrary;
        /// <summary>
        /// Filled once by InitITunes and keyed by iTunes persistent id; lookups use only the last
        /// part of a stored import id.
        /// </summary>
        private IDictionary<string, IPlaylist> iTunesPlaylists;

        private readonly IPLSessionFactory sessionFactory;
        private volatile bool initialized;
        
		private static readonly object backupLock = new object();
        private string backupPath;
		private static readonly string backupDir = "Backup";

        private bool disposed;
		#endregion

		/// <summary>
		/// Initialisation runs here, so the relay stays locked to its COM state from construction
		/// until Dispose.
		/// </summary>
		public ITunesExporter(PlaylistDataAccess playlistDataAccess, IMediaDataAccess mediaDataAccess, IPLSessionFactory plSessionFactory) {
            this.playlistAccess = playlistDataAccess;
            this.mediaAccess = mediaDataAccess;
            sessionFactory = plSessionFactory;
            InitITunes();
        }

        private void InitITunes() {
            if (!initialized) {
                this.iTunesLibrary = new LibraryRelay();
                this.iTunesLibrary.LockState(LibraryRelay.RelayState.Com);
                this.iTunesPlaylists = new Dictionary<string, IPlaylist>();
                // If two playlists share a persistent id, the later one overwrites the earlier in
                // the cache.
                foreach (var p in this.iTunesLibrary.GetPlaylists()) {
                    this.iTunesPlaylists[p.PersistentID] = p;
                }
                // Also gates Backup, which does nothing until this is set.
                initialized = true;
            }
        }

        #region IPLExporter Members

        /// <summary>
        /// Exports all playlists to iTunes.
        /// </summary>
        public void ExportPlaylists() {
            foreach (var playlist in playlistAccess.GetAll()) {
                // The last part of the import id is looked up among the iTunes persistent IDs.
                // With no match, iPlaylist stays null and a new iTunes playlist is created, whose
                // id becomes the playlist's import id so that the next export finds it.
                var importId = PLImporterUtil.GetLastPartOfImportId(playlist.ImportId);
                IPlaylist iPlaylist = null;
                this.iTunesPlaylists.TryGetValue(importId, out iPlaylist);
                try {
                    // A playlist with no exportable tracks throws ITunesPlaylistEmptyException
                    // before anything is created in iTunes, so it is skipped without touching its
                    // stored record.
                    IPlaylist exportedPlaylist = ExportPlaylist(playlist, iPlaylist, null);
                    if (iPlaylist == null && exportedPlaylist != null) {
                        playlist.ImportId = iTunesImporter.MakeImportId(exportedPlaylist);
                        playlistAccess.SaveOrUpdate(playlist);
                    }
                } catch (ITunesPlaylistEmptyException) {
                	// Ignore playlists with no supported content
                }
            }
        }

        /// <summary>
        /// Adds a file to iTunes master library if not all ready there.
        /// </summary>
        public void MigrateMedia() {
			IPlaylist master = null;
            try {
                master = this.iTunesLibrary.GetMasterPlaylist();
                foreach (var m in mediaAccess.GetAllNotDeleted<MediaData>()) {
                    try {
                        // Podcast episodes are never migrated.
                        if (m is PodcastEpisode)
                            continue;

                        string uri = PLImporterUtil.GetFilePath(m);
                        if (PLImporterUtil.IsITunesSupported(m) && File.Exists(uri)) {
                            // The track returned by AddFile gets its metadata merged by summing
                            // play counts, unlike ExportMedia, which keeps the larger count.
                            var track = master.AddFile(uri);
                            MigrateMetadata(m, track);
                        }
                    } catch (Exception e) {
                        ErrorLog.Default.WriteError(e, "ITunes: failed to migrate media: " + m.Uri);
                    }
                }
            } finally {
                // The master playlist is disposed only if the relay's playlist type is disposable;
                // the same pattern closes the other export methods.
                var d = master as IDisposable;
                if (d != null) {
                    d.Dispose();
                }
            }
        }

        public void ExportMedia(IList<MediaData> media) {
        	IPlaylist master = null;
            try {
                master = iTunesLibrary.GetMasterPlaylist();
                foreach (var m in media) {
                    if (PLImporterUtil.IsITunesSupported(m)) {
                        // Unsupported media is skipped without a log entry; only supported items
                        // that fail are logged.
                        try {
                            var track = master.AddFile(PLImporterUtil.GetFilePath(m));
                            UpdateMetadata(m, track);
							ErrorLog.Default.WriteMessage(string.Format("Exported '{0}' to iTunes", m.Uri));                        
						} catch (Exception e) {
							ErrorLog.Default.WriteError(e, string.Format("Failed to export '{0}' ({1})", m.Uri, m.Id));
						}
                    }
                }
            } finally {
                var d = master as IDisposable;
                if (d != null) {
                    d.Dispose();
                }
            }
        }

        /// <summary>
        /// Exports playlist that has been imported from iTunes. Creates a playlist in iTunes if not found.
        /// </summary>
        public string ExportPlaylist(string id) {
            // Loading, deleting and saving the playlist all run in this one transaction, which is
            // committed only on the success path.
            using (IPLTransaction tx = new PLTransaction(sessionFactory)) {
                var playlist = playlistAccess.GetByImportId(id, tx.Session);
                if (playlist == null) {
                    return null;
                }
                var importId = PLImporterUtil.GetLastPartOfImportId(playlist.ImportId);
                IPlaylist iPlaylist = null;
                this.iTunesPlaylists.TryGetValue(importId, out iPlaylist);
                IPlaylist exportedPlaylist = null;
                try {
                    exportedPlaylist = ExportPlaylist(playlist, iPlaylist, null);
                    if (exportedPlaylist == null) {
                        return null;
                    }
                    var exportedImportId = exportedPlaylist.PersistentID;
                    // A stored id that no longer ends with the exported persistent id means a new
                    // iTunes playlist was created, for example when the old one was not in the
                    // cache.
                    bool idChanged = !playlist.ImportId.EndsWith(exportedImportId);
                    // Normalized once so the created, modified and imported dates all get the same
                    // value.
                    var now = DateTimeUtility.NormalizeResolution(DateTime.Now);
                    if (idChanged) {
                        // The media list is kept before the delete so the replacement record
                        // carries the same tracks under the new import id.
                        var media = playlist.MediaDataList;
                        tx.Session.Delete(playlist);
                        playlist = new PlaylistData {
                            CreatedDate = now,
                            ModifiedDate = now,
                            ImportId = iTunesImporter.MakeImportId(exportedPlaylist),
                            MediaDataList = media
                        };
                    }
                    playlist.Name = exportedPlaylist.Name;
                    playlist.Imported = true;
                    playlist.ImportedDate = now;
                    tx.Session.SaveOrUpdate(playlist);
                    tx.Commit();
                    return playlist.ImportId;
                } catch (NotSupportedException nse) {
                    ErrorLog.Default.WriteError(nse, "iTunes unexpectedly quit before completing export");
                    // A NotSupportedException from the relay is turned into ITunesClosedException
                    // for callers; ITunesPlaylistEmptyException is not caught here and reaches the
                    // caller.
                    throw new ITunesClosedException(nse);
                } finally {
                    var d = exportedPlaylist as IDisposable;
                    if (d != null) {
                        d.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Migrates playlist.
        /// </summary>
        public string MigratePlaylist(string id, ISession session) {
            // Works inside the caller's session and never commits; the caller owns the
            // transaction.
            var playlist = playlistAccess.GetByImportId(id, session);
            if (playlist == null) {
                return null;
            }
			IPlaylist exportedPlaylist = null;
            try {
                // The suffix is added before the export so the new iTunes playlist is created
                // under the suffixed name.
                playlist.Name += " (DT)";
				// No existing iTunes playlist is passed, so a migration always creates a new
				// playlist, in the folder named by the given string.
				exportedPlaylist = ExportPlaylist(playlist, null, "lanviRo");
				if (exportedPlaylist == null) {
					return null;
				}
				playlist.ImportId = iTunesImporter.MakeImportId(exportedPlaylist);
				playlist.Name = exportedPlaylist.Name;
				playlist.Imported = true;
                playlist.ImportedDate = DateTime.Now;
                session.SaveOrUpdate(playlist);
            } catch (NotSupportedException nse) {
                ErrorLog.Default.WriteError(nse, "iTunes unexpectedly quit before completing migration");
                throw new ITunesClosedException(nse);
			} catch (ITunesPlaylistEmptyException e) {
				// An empty result is logged and reported as null instead of being rethrown, unlike
				// ExportPlaylist(string).
				ErrorLog.Default.WriteError(e, "Non of the playlist contents can be migrated to iTunes");
				return null;
			} finally {
            	var d = exportedPlaylist as IDisposable;
        	    if (d != null) {
    	            d.Dispose();
	            }
			}
            return playlist.ImportId;
        }

		#endregion

		/// <summary>
		/// Returns the playlist whose tracks were set, which is null only if CreatePlaylist
		/// returned null; throws ITunesPlaylistEmptyException when no track could be exported.
		/// Media flagged as failed is saved through mediaAccess.
		/// </summary>
		private IPlaylist ExportPlaylist(IPlaylistData playlist, IPlaylist iPlaylist, string folder) {
            var master = iTunesLibrary.GetMasterPlaylist();
        	var exportedTracks = new List<ITrack>(playlist.MediaDataList.Count);
            var exportFailedMediaList = new List<MediaData> ();
            foreach (var media in playlist.MediaDataList) {
                ITrack track = null;
				string uri = PLImporterUtil.GetFilePath(media);
				// Files missing from disk are dropped silently: not logged and not flagged as
				// failed.
				if (File.Exists(uri)) {
                    if (PLImporterUtil.IsITunesSupported(media)) {
                        track = master.AddFile(uri);
                        if (track == null) {
                            ErrorLog.Default.WriteWarning(string.Format(" *** ITUNES: Unable to add track to playlist '{0}': {1}", playlist.Name, uri));
                            // A rejected add always flags the media, even if it was flagged
                            // before.
                            media.ITunesExportFailed = true;
                            exportFailedMediaList.Add (media);
                            continue;
                        }
                        UpdateMetadata(media, track);
                        exportedTracks.Add(track);
                    } else {
                        ErrorLog.Default.WriteWarning(string.Format(" *** ITUNES: Track of playlist '{0}' not supported in iTunes: {1}", playlist.Name, uri));
                        // Unsupported media is queued for a database update only the first time it
                        // gets flagged, so items already flagged are not written again.
                        if (!media.ITunesExportFailed) {
                            media.ITunesExportFailed = true;
                            exportFailedMediaList.Add (media);
                        }
                    }
                }
            }
			// Checked before creating or backing up anything, so an empty export leaves iTunes
			// unchanged.
			if (exportedTracks.Count <= 0) {
				throw new ITunesPlaylistEmptyException();
			}

            // Create playlist if not found
            if (iPlaylist == null) {
                iPlaylist = iTunesLibrary.CreatePlaylist(playlist.Name, folder);
            } else {
				// An existing playlist is written out as an M3U backup before SetTracks replaces
				// its whole track list.
				Backup(iPlaylist);
			}
            if (iPlaylist != null) {
                iPlaylist.SetTracks(exportedTracks);
            }
			if(exportFailedMediaList.Count > 0) {
				mediaAccess.Update( exportFailedMediaList );		
			}
			return iPlaylist;
		}

		/// <summary>
		/// Merges local data into the track without lowering any value. Example: a track with 5
		/// plays and media with 3 keeps 5; with media at 7 it becomes 7.
		/// </summary>
		private void UpdateMetadata(IMediaData media, ITrack track) {
			if (media == null || track == null) {
				return;
			}

			// Use rating when set
			if (media.Rating > 0) {
				track.Rating = media.Rating;
			}
			// Use higher playcount
			if (track.PlayCount < media.PlayCount) {
				track.PlayCount = media.PlayCount;
			}
			// Use latest play date
			if (track.PlayDate < media.LastPlayDate) {
				track.PlayDate = media.LastPlayDate;
			}
		}
        
        /// <summary>
        /// Used only by MigrateMedia, where the play counts of the two libraries are added
        /// together.
        /// </summary>
        private void MigrateMetadata(MediaData media, ITrack track) {
			if (media == null || track == null) {
				return;
			}
			// Use rating when set
			if (media.Rating > 0) {
				track.Rating = media.Rating;
			}
			// Sum playcounts
			int trackPC = track.PlayCount;
			// The sum is made only when the track count is lower. Example: track 3, media 5 gives
			// 8; track 5, media 3 stays 5.
			if (trackPC < media.PlayCount) {
				track.PlayCount = trackPC + media.PlayCount;
			}
			// Use latest play date
			if (media.LastPlayDate > DateTime.MinValue && media.LastPlayDate > track.PlayDate) {
				track.PlayDate = media.LastPlayDate;
			}
		}

        /// <summary>
        /// Matches tracks by comparing URI paths without regard to case, so a path that differs
        /// only in letter case still counts as the same file.
        /// </summary>
        private ITrack GetExistingTrack(MediaData media, IPlaylist playlist) {
            Uri fileUri = new Uri(media.Uri);
            foreach (var t in playlist.GetTracks()) {
                var location = new Uri(t.Location);
                if (fileUri.AbsolutePath.ToLowerInvariant()
                    .Equals(location.AbsolutePath.ToLowerInvariant())) {
                    return t;
                }
            }
            return null;
        }


		#region Backup

		/// <summary>
		/// Computed on first use from the user's app data path and cached for later calls.
		/// </summary>
		private string BackupPath {
			get {
				if(backupPath == null) {
					backupPath = Path.Combine(CommonFunctions.GetUserDesktopAppDataPath(), backupDir);
				}
				return backupPath;
			}
		}

		public void Backup(IPlaylist iPlaylist) {
            // Skipped before initialisation or after Dispose, when the relay is no longer
            // available.
            if (!this.initialized || disposed) return;
            var exporter = new M3UExporter(null, BackupPath);
            string backupFile = exporter.ExportITunesPlaylist(iPlaylist);
            // An empty result means no M3U file was written, so there is nothing to rename.
            if (!String.IsNullOrEmpty(backupFile)) {
                ITunesBackupHelper.RenameM3UFile(backupFile);
            }
		}

		#endregion

		#region IDisposable Members

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // The flag makes a second Dispose call a no-op, so the relay is released only once.
            if (!disposed) {
                if (disposing) {
                    // Releases the COM lock taken in InitITunes before the relay itself is
                    // disposed.
                    iTunesLibrary.UnlockState();
                    iTunesLibrary.Dispose();
                    iTunesLibrary = null;
                }
                disposed = true;
            }
        }
        #endregion
    }
}
