/*
 * Keys playlists by Id and supplies a comparer that orders them by Name. Replace updates a
 * playlist in place or adds it, while Remove ignores playlists it cannot find.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Solbenex.Repository
{
	public class PlaylistSorter : IComparer<IPlaylist>
	{
		public int Compare (IPlaylist x, IPlaylist y)
		{
			// Nulls sort before any playlist, and two nulls compare equal.
			if (x == null && y == null)
				return 0;
			else if (x == null)
				return -1;
			else if (y == null)
				return 1;
				
			return x.Name.CompareTo (y.Name);
		}
	}

	/// <summary>
	/// Summary description for PlaylistCollection.
	/// </summary>
	public class PlaylistCollection : KeyedCollectionBase<string, IPlaylist>, IContainsKey
	{
		public PlaylistCollection ()
		{
		}
		
		public PlaylistCollection (IEnumerable<IPlaylist> other)
		{
			AddRange (other);
		}

		protected override string GetKeyForItem(IPlaylist item)
		{
			return item.Id;
		}
		
		public bool ContainsKey (string key)
		{
			return Dictionary != null && Dictionary.ContainsKey (key);
		}
		
		public void Replace (IPlaylist playlist)
		{
			int index = FindItemIndex (playlist);
						
			// Overwrites in place only when both an index and the playlist's key are found;
			// otherwise the playlist is added.
			if (index >= 0 && ContainsKey(GetKeyForItem(playlist)))
				this [index] = playlist;
			else
				Add (playlist);
		}
		
		public void Remove (IPlaylist playlist)
		{
			int index = FindItemIndex (playlist);
			
			// May not be found as it may have been a user add playlist
			if (index >= 0)
			{
				RemoveAt (index);
			}
		}		
	}
}
