/*
 * Identifies one synced playlist by its Id. Equality and hashing use only that Id, so two
 * instances with the same Id count as the same entry in lists and sets. The constructor always
 * sets Type to Playlist.
 */
using System;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation {
	
	[Serializable]
	public class SyncPlaylist: ISyncPlaylist {
		#region Properties
		
		public String Id { get; set; }
		
		public SyncPlaylistType Type { get; private set; }
		
		#endregion
		
		#region Constructors
		
		public SyncPlaylist(String id) {
			Id = id;
			Type = SyncPlaylistType.Playlist;
		}
		
		#endregion
		
		#region Methods
		
		public override bool Equals(object obj) {
			SyncPlaylist ls = obj as SyncPlaylist;
			
			return (ls == null) ? false : Id.Equals(ls.Id);
		}
		
		public override int GetHashCode() {
			return Id.GetHashCode();
		}
		
		#endregion
	}
}
