/*
 * Keeps albums in a keyed collection indexed by each album's AlbumId, and can be filled from any
 * sequence of albums when built.
 */
using System.Collections.Generic;
using System.Collections;

namespace Solbenex.Repository
{
	/// <summary>
	/// Summary description for AlbumCollection.
	/// </summary>
	public class AlbumCollection : KeyedCollectionBase<string, IAlbum>
	{
		public AlbumCollection ()
		{
		}
		
		public AlbumCollection (IEnumerable<IAlbum> albums)
		{
			AddRange (albums);
		}

		protected override string GetKeyForItem(IAlbum item)
		{
			return item.AlbumId;
		}
				
		public bool ContainsKey (string key)
		{
			// Returns false while Dictionary is null rather than throwing.
			return Dictionary != null && Dictionary.ContainsKey (key);
		}
	}
}
