/*
 * Holds which playlists, artists, albums and genres are chosen for syncing, and whether that
 * syncing is enabled. Every list is non-null after either constructor. The copy constructor
 * rebuilds each entry as a new SyncPlaylist from its Id, so the copy shares no entries with the
 * source. AddPlaylist and RemovePlaylist keep Enabled in step with the contents: adding turns it
 * on, and removing the last entry across all four lists turns it off.
 */
using System;
using System.Collections.Generic;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation {
	
	[Serializable]
	public class SyncSetting: ISyncSetting {
		#region Properties
		
		public bool Enabled { get; set; }
		
		public IList<ISyncPlaylist> SyncedPlayLists { get; private set; }
		
		public IList<ISyncPlaylist> SyncedArtists { get; private set; }
		
		public IList<ISyncPlaylist> SyncedAlbums { get; private set; }
		
		public IList<ISyncPlaylist> SyncedGenres { get; private set; }
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Basic constructor
		/// </summary>
		public SyncSetting() {
			SyncedPlayLists = new List<ISyncPlaylist>();
			SyncedArtists = new List<ISyncPlaylist>();
			SyncedAlbums = new List<ISyncPlaylist>();
			SyncedGenres = new List<ISyncPlaylist>();
		}
		
		/// <summary>
		/// Requires syncSetting and its SyncedPlayLists to be non-null. The other three lists may
		/// be null in the source, and then they start empty here.
		/// </summary>
		public SyncSetting(ISyncSetting syncSetting) {
			Enabled = syncSetting.Enabled;
			SyncedPlayLists = new List<ISyncPlaylist>(syncSetting.SyncedPlayLists.Count);
			foreach (ISyncPlaylist syncPlaylist in syncSetting.SyncedPlayLists) {
				SyncedPlayLists.Add(new SyncPlaylist(syncPlaylist.Id));
			}

			if (null != syncSetting.SyncedArtists) {
				SyncedArtists = new List<ISyncPlaylist>(syncSetting.SyncedArtists.Count);
				foreach (ISyncPlaylist syncPlaylist in syncSetting.SyncedArtists) {
					SyncedArtists.Add(new SyncPlaylist(syncPlaylist.Id));
				}
			} else {
				SyncedArtists = new List<ISyncPlaylist>();
			}

			if (null != syncSetting.SyncedAlbums) {
				SyncedAlbums = new List<ISyncPlaylist>(syncSetting.SyncedAlbums.Count);
				foreach (ISyncPlaylist syncPlaylist in syncSetting.SyncedAlbums) {
					SyncedAlbums.Add(new SyncPlaylist(syncPlaylist.Id));
				}
			} else {
				SyncedAlbums = new List<ISyncPlaylist>();
			}

			if (null != syncSetting.SyncedGenres) {
				SyncedGenres = new List<ISyncPlaylist>(syncSetting.SyncedGenres.Count);
				foreach (ISyncPlaylist syncPlaylist in syncSetting.SyncedGenres) {
					SyncedGenres.Add(new SyncPlaylist(syncPlaylist.Id));
				}
			} else {
				SyncedGenres = new List<ISyncPlaylist>();
			}
		}
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Adds playlist to the SyncedPlayLists collection
		/// </summary>
		/// <param name="id">playlist identifier to be added</param>
		public bool AddPlaylist(String id) {
			// Contains relies on SyncPlaylist.Equals, which compares Ids only. An Id already in
			// the list is therefore rejected, and the method returns false without touching
			// Enabled.
			var playlist = new SyncPlaylist(id);
			if (!SyncedPlayLists.Contains(playlist)) {
				Enabled = true;
				SyncedPlayLists.Add(playlist);
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Removes playlist from the SyncedPlayLists collection
		/// </summary>
		/// <param name="id">playlist identifier to be removed</param>
		public bool RemovePlaylist(String id) {
			var playlist = new SyncPlaylist(id);
			if (SyncedPlayLists.Contains(playlist)) {
				SyncedPlayLists.Remove(playlist);
				// Enabled is cleared only when all four lists are empty. Removing the only
				// playlist while one artist is still synced leaves Enabled true.
				if (IsEmpty) {
					Enabled = false;
				}
				return true;
			}
			
			return false;
		}
		
		public bool IsEmpty {
			get {
				return (SyncedArtists.Count == 0) && (SyncedGenres.Count == 0) && (SyncedAlbums.Count == 0) && (SyncedPlayLists.Count == 0);
			}
		}
		
		#endregion
	}
}
