/*
 * Stores one device's sync preferences as a binary-serializable object and runs two static
 * maintenance passes over the user's "*sync.settings" files in the local data folder.
 * UpdateSyncSettings reads each file and copies its flags into a fresh SyncSettings. It remaps or
 * drops audio and video playlist ids through a map, then overwrites the same file.
 * ConsolidateSyncSettings groups files by the name prefix before the first dot, keeps the newest
 * file in each group, deletes the others and renames the kept one to "<prefix>.sync.settings".
 * Exceptions raised inside their try blocks are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Model.Implementation {
	
	/// <summary>
	/// Required because UpdateSyncSettings writes instances with BinaryFormatter.
	/// </summary>
	[Serializable]
	public class SyncSettings : ISyncSettings {
		#region Properties
		
		public ISyncSetting AudioSetting { get; set; }
		
		public ISyncSetting VideoSetting { get; set; }
		
		public ISyncSetting PictureSetting { get; set; }
		
		public ISyncSubscriptionSetting SubscriptionSetting { get; set; }
		
		public bool ImportDevicePictures { get; set; }
		
		public bool ImportDeviceMusic { get; set; }
		
		public bool ImportDeviceVideos { get; set; }
		
		public bool AutoSync { get; set; }
		
		public bool TranscodeMusic { get; set; }
		
		public bool TranscodeVideo { get; set; }
		
		public bool AutoShow { get; set; }
		
		public bool ReverseSync { get; set; }
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Basic constructor
		/// </summary>
		public SyncSettings()
			: base() {
			// Creates every sub-setting so that AllDisabled can dereference them. AutoShow,
			// TranscodeVideo and ImportDeviceMusic start true, and the other flags start false.
			PictureSetting = new SyncSetting();
			VideoSetting = new SyncSetting();
			AudioSetting = new SyncSetting();
			SubscriptionSetting = new SyncSubscriptionSetting();
			AutoShow = true;
			TranscodeVideo = true;
			ImportDeviceMusic = true;
		}
		
		#endregion
		
		#region Methods
		#region public Methods
		
		/// <summary>
		/// True only when all four sub-settings are disabled and none of the three import flags is
		/// set. AutoSync, the transcode flags, AutoShow and ReverseSync are ignored. A default
		/// instance gives false because ImportDeviceMusic starts true.
		/// </summary>
		public bool AllDisabled {
			get {
				return !AudioSetting.Enabled && !PictureSetting.Enabled && !VideoSetting.Enabled && !SubscriptionSetting.Enabled &&
					!ImportDevicePictures && !ImportDeviceMusic && !ImportDeviceVideos; ;
			}
		}
		
		/// <summary>
		/// An id found in idMap with a non-empty value is replaced by that value. An id mapped to
		/// null or empty removes its playlist, and an id not in the map is kept unchanged. Example:
		/// map {"a":"b","c":""} applied to playlists a, c, d leaves b, d.
		/// </summary>
		public static void UpdateSyncSettings(IDictionary<string, string> idMap) {
			string path = CommonFunctions.LocalDataFolderPath(DtModel.Instance.User.Id);
			if (!Directory.Exists(path)) {
				return;
			}

			try {
				// Matches names ending in "sync.settings", for example "dev1.sync.settings".
				string[] syncSettingFiles = Directory.GetFiles(path, "*sync.settings");
				foreach (string syncFilePath in syncSettingFiles) {
					try {
						if (File.Exists(syncFilePath)) {
							ISyncSettings loadedSyncSettings = null;
							using (FileStream fs = new FileStream(syncFilePath, FileMode.Open, FileAccess.Read)) {
								IFormatter formatter = SyncSettingsBinder.CreateFormatter();
								loadedSyncSettings = (ISyncSettings)formatter.Deserialize(fs);
							}
							
							// The file is rewritten as this class whatever concrete type the
							// formatter returned. AudioSetting and VideoSetting are assigned
							// below, after their playlists are filtered.
							var newSyncSettings = new SyncSettings {
								AutoShow = loadedSyncSettings.AutoShow,
								TranscodeVideo = loadedSyncSettings.TranscodeVideo,
								TranscodeMusic = loadedSyncSettings.TranscodeMusic,
								ReverseSync = loadedSyncSettings.ReverseSync,
								PictureSetting = loadedSyncSettings.PictureSetting,
								SubscriptionSetting = loadedSyncSettings.SubscriptionSetting,
								AutoSync = loadedSyncSettings.AutoSync,
								ImportDeviceMusic = loadedSyncSettings.ImportDeviceMusic,
								ImportDevicePictures = loadedSyncSettings.ImportDevicePictures,
								ImportDeviceVideos = loadedSyncSettings.ImportDeviceVideos
							};
							
							// Kept playlists are collected first and then put back with Clear/Add,
							// because standard collections throw if changed while being
							// enumerated.
							var keptAudioPlaylists = new List<ISyncPlaylist>();
							foreach (ISyncPlaylist existingSyncPl in loadedSyncSettings.AudioSetting.SyncedPlayLists) {
								if (idMap.ContainsKey(existingSyncPl.Id)) {
									string mappedId = idMap[existingSyncPl.Id];
									if (string.IsNullOrEmpty(mappedId)) {
										continue;
									}
									existingSyncPl.Id = mappedId;
								}
								keptAudioPlaylists.Add(existingSyncPl);
							}
							loadedSyncSettings.AudioSetting.SyncedPlayLists.Clear();
							foreach (ISyncPlaylist keptSyncPl in keptAudioPlaylists) {
								loadedSyncSettings.AudioSetting.SyncedPlayLists.Add(keptSyncPl);
							}
							newSyncSettings.AudioSetting = loadedSyncSettings.AudioSetting;
							
							
							
							var keptVideoPlaylists = new List<ISyncPlaylist>();
							foreach (ISyncPlaylist existingSyncPl in loadedSyncSettings.VideoSetting.SyncedPlayLists) {
								if (idMap.ContainsKey(existingSyncPl.Id)) {
									string mappedId = idMap[existingSyncPl.Id];
									if (string.IsNullOrEmpty(mappedId)) {
										continue;
									}
									existingSyncPl.Id = mappedId;
								}
								keptVideoPlaylists.Add(existingSyncPl);
							}
							loadedSyncSettings.VideoSetting.SyncedPlayLists.Clear();
							foreach (ISyncPlaylist keptSyncPl in keptVideoPlaylists) {
								loadedSyncSettings.VideoSetting.SyncedPlayLists.Add(keptSyncPl);
							}
							newSyncSettings.VideoSetting = loadedSyncSettings.VideoSetting;
							
							// FileMode.Create truncates the original file before writing. Writing
							// uses a plain BinaryFormatter, while reading used the formatter from
							// SyncSettingsBinder.
							using (FileStream fileStream = new FileStream(syncFilePath, FileMode.Create, FileAccess.Write)) {
								IFormatter formatter = new BinaryFormatter();
								formatter.Serialize(fileStream, newSyncSettings);
							}
						}
					} catch (Exception exception) {
						ErrorLog.Default.WriteError(exception, "Unable to update sync settings at " + syncFilePath);
					}
				}
			} catch (Exception exception) {
				ErrorLog.Default.WriteError(exception, "Failed to load local device sync settings");
			}
		}
		
		public static void ConsolidateSyncSettings() {
			ErrorLog.Default.WriteMessage("Consolidating sync setting files: sync.settings");
			string path = CommonFunctions.LocalDataFolderPath(DtModel.Instance.User.Id);
			if (!Directory.Exists(path)) {
				return;
			}
			
			try {
				var dir = new DirectoryInfo(path);
				string[] syncSettingFiles = Directory.GetFiles(path, "*sync.settings");
				foreach (string syncFilePath in syncSettingFiles) {		
					// Files already deleted earlier in this loop fail File.Exists and are skipped.
					if (!string.IsNullOrEmpty(syncFilePath) && File.Exists(syncFilePath)) {
						// consolidate original file
						string deviceId = null;
						// LastIndexOf returns -1 when there is no separator, so i is at least 0,
						// and then the whole path is treated as the file name.
						int i = syncFilePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1;
						if (i > -1 && i < syncFilePath.Length - 1) {
							string syncFileName = syncFilePath.Substring(i);
							// Example: "dev1.sync.settings" gives j = 4 and deviceId "dev1".
							// Because j must exceed 1, a prefix needs at least two characters.
							int j = syncFileName.IndexOf('.');
							if (j > 1 && j < syncFileName.Length - 1) {
								deviceId = syncFileName.Substring(0, j);
								// The pattern also matches other devices whose id begins with this
								// prefix, such as "dev10.sync.settings" for "dev1". The current
								// file is itself among the matches.
								var dupFiles = dir.GetFiles(deviceId + "*sync.settings");
								if (dupFiles != null && dupFiles.Length > 0) {
									// Sorted newest first by last write time, so index 0 is the
									// file kept.
									var orderedFiles = dupFiles.OrderByDescending(f => f.LastWriteTime).ToList();
									
									var fileToKeep = orderedFiles[0];
									if (orderedFiles.Count > 1) {
										for (int k = 1; k < orderedFiles.Count; k++) {
											try {
												orderedFiles[k].Delete();
											} catch (Exception ex1) {
												ErrorLog.Default.WriteError(ex1, "Cannot delete sync setting: " + orderedFiles[k].Name);
											}
										}
									}
									try {
										// ChangeExtension("dev1", "sync.settings") yields
										// "dev1.sync.settings". If another file already exists at
										// dst, MoveTo throws and the error is only logged.
										string tmp = System.IO.Path.ChangeExtension(deviceId, "sync.settings");
										string dst = System.IO.Path.Combine(path, tmp);
										fileToKeep.MoveTo(dst);
									} catch (Exception ex2) {
										ErrorLog.Default.WriteError(ex2, "Cannot rename sync setting: " + fileToKeep.Name);
									}
								}
							}
						}
					}
				}
			} catch (Exception e) {
				ErrorLog.Default.WriteError(e, "Failed to consolidate sync settings");
			}
		}
		#endregion
		#endregion
	}
}
