/*
 * Writes M3U playlist files, either from stored playlists or from iTunes playlists. Each export
 * builds a unique .m3u path from the sanitized playlist name. It collects one Item per playable
 * local track, holding the file path, "artist - title" text and a duration clamped to the int
 * range. The items are written with M3u.Write, replacing any existing file at that path.
 * ExportPlaylists and ExportITunesPlaylist first make sure the output directory exists;
 * MigratePlaylist does not check it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DC=Solbenex.Components;
using DCI=Solbenex.Components.iTunes;
using Solbenex.Components.Common;
using static Solbenex.Components.Common.M3u;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary {
	/// <summary>
	/// Exports m3u playlists from a media source.
	/// Currently supports: iTunes
	/// </summary>
	public class M3UExporter : IPLExporter, IDisposable
	{
		private PlaylistDataAccess dataAccess;
        private string outputPath;

		public M3UExporter(PlaylistDataAccess playlistDataAccess, string m3uPath) {
			dataAccess = playlistDataAccess;
            outputPath = m3uPath;            
        }
		
		#region IPLExporter Members

		public void MigrateMedia() {
		}

		public void ExportMedia(IList<MediaData> mediaData) {

        }

		/// <summary>
		/// Exports all m3u playlists to the path specified
		/// </summary>
		public void ExportPlaylists() {
			// ExportPlaylists calls VerifyOutputPath first, so a missing outputPath is created.
			if (!VerifyOutputPath()) {
				return;
			}
			foreach(PlaylistData pl in dataAccess.GetAll()) {
				// Every playlist returned by the data access gets its own file under outputPath.
				ExportPlaylist(pl,CreateM3UFilePath(pl.Name));
			}
		}

		public string ExportPlaylist(string id) {
			return null;
		}
		private string CreateM3UFilePath(string playlistName) {
			//sanitize and add m3u extention, look for exisitng m3u file
			string m3uFilename = CommonFunctions.Sanitize(playlistName);
            // The appended dot keeps a dot inside the name from being taken as an extension: "Vol.
            // 2" becomes "Vol. 2." and then "Vol. 2.m3u", where without it the result would be
            // "Vol.m3u".
            m3uFilename = Path.ChangeExtension(m3uFilename + ".", ".m3u");
            string fullPath = Path.Combine(outputPath, m3uFilename);
            // The path returned here, not the combined one, is the path that gets written.
            fullPath = CommonFunctions.GetNextAvailableFileName(fullPath);
            return fullPath;
		}

		private bool VerifyOutputPath() {
            try {
            	DirectoryInfo dir = new DirectoryInfo(outputPath);
                if (!dir.Exists) {
                	dir.Create();
                }
                return true;
            } catch (Exception ex) {
                // Failures are logged and reported as false, so callers return without exporting
                // anything.
                ErrorLog.Default.WriteError(ex,"");
            }
            return false;
		}
		
		public string MigratePlaylist(string id, ISession session) {
			PlaylistData pd = dataAccess.GetByImportId(id, session);
			string path = CreateM3UFilePath(pd.Name);
			ExportPlaylist(pd, path);
			
			// Always returns null, even after the file has been written.
			return null;
		}

		public string ExportITunesPlaylist(DCI.IPlaylist playlist) {
			List<Item> items = new List<Item>();//items to export
		
			//verify outputPath
			if (!VerifyOutputPath()) {
				return null;
			}
			
			//create full path
			string m3uPath = CreateM3UFilePath(playlist.Name);
			if (String.IsNullOrEmpty(m3uPath)) {
				return null;
			}
			
			//add items to be exported
			foreach (DCI.ITrack song in playlist.GetTracks()) {
				if(song != null && (!String.IsNullOrEmpty(song.Location))) {
					// Location must be an absolute URI; a relative string makes the Uri
					// constructor throw.
					Uri songURL = new Uri(song.Location);
					//only support local files right now
					if (songURL.IsFile) {
						string songPath = songURL.LocalPath;

						long songDuration = song.Duration;
						// Clamping keeps the int cast below in range; an out-of-range value such
						// as -1 is written as 0.
						if (songDuration > Int32.MaxValue || songDuration < 0) {
							songDuration = 0;
						}

						//formatted as artist - title
	        	        string itemInfo = song.Name;
	        	        string artist = song.Artist;
	        	        if (!String.IsNullOrEmpty(artist) && !String.IsNullOrEmpty(itemInfo)) {
	        	            // An artist "A" and name "B" give "A - B"; with no artist, only the
	        	            // name is used.
	        	            itemInfo = String.Format("{0} - {1}", artist, itemInfo);
	        	        } else if(String.IsNullOrEmpty(itemInfo)) {
	        	        	itemInfo = string.Empty;
	        	        }

	        	        items.Add(new Item(songPath, itemInfo, (int)songDuration));					
					}
				}
			}

			//create the m3u
			using (FileStream fs = new FileStream(m3uPath, FileMode.Create, FileAccess.Write)) {
				// FileMode.Create truncates an existing file, so the playlist is rewritten from
				// scratch.
				M3u.Write(items, fs);
			}
			return m3uPath;

		}

		private void ExportPlaylist(PlaylistData playlist, string m3uPath) {
			
			List<Item> items = new List<Item>();
			foreach(MediaData media in playlist.MediaDataList) {
				if (media != null) {
					//get each media as an M3u item
					String filePath = PLImporterUtil.GetFilePath(media);
					// Media whose file is not on disk is left out of the playlist.
					if (System.IO.File.Exists(filePath)) {

						double duration = 0;
						if (media.Metadata != null && media.Metadata.HasMetadata) {
							duration = media.Metadata.Duration.Seconds;
						}

						if (duration > Int32.MaxValue || duration < 0) {
							duration = 0;
						}

	        	        string itemInfo = string.Empty;
						if (media.Metadata != null && media.Metadata.HasMetadata) {
		        	        //formatted as artist - title
		        	        string artist = media.Metadata.Artist;
		        	        itemInfo = media.Metadata.Title;
		        	        if (!String.IsNullOrEmpty(artist) && !String.IsNullOrEmpty(itemInfo)) {
		        	            itemInfo = String.Format("{0} - {1}",artist,itemInfo);
		        	        } else if(String.IsNullOrEmpty(itemInfo)) {
		        	        	itemInfo = string.Empty;
		        	        }
						}

        	        	// The cast drops any fractional part of the duration.
        	        	items.Add(new Item(filePath,itemInfo,(int)duration));
					}
				}
			}

			//create the m3u
	        using (FileStream fs = new FileStream(m3uPath, FileMode.Create, FileAccess.Write)) {
	        	M3u.Write(items, fs);
	        }
		}
		
		public void Dispose() {
		}
		#endregion

	}
}
