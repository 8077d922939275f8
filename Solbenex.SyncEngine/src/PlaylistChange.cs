//
// PlaylistChange.cs
//
using Solbenex.Repository;

namespace Solbenex.SyncEngine 
{
	public class PlaylistChange : Change
	{
		public IPlaylist Playlist { get; protected set; }
		
		/// <summary>
		/// Forwards both arguments to Change; Playlist stays null until a subclass assigns it.
		/// </summary>
		public PlaylistChange (string elementId, ChangeType changeType) : base (elementId, changeType)
		{
		}
	}
}
