/*
 * Holds media items keyed by their Id, adding key lookup plus replacement and removal of an item
 * at the position FindItemIndex reports.
 */
using System.Collections.Generic;
using System.Collections;

namespace Solbenex.Repository
{
	/// <summary>
	/// Summary description for MediaCollection.
	/// </summary>
	public class MediaCollection : KeyedCollectionBase<string, IMedia>, IContainsKey
	{
		public MediaCollection ()
		{
		}
		
		public MediaCollection (IEnumerable<IMedia> other)
		{
			AddRange (other);
		}

		protected override string GetKeyForItem(IMedia item)
		{
			return item.Id;
		}
		
		public bool ContainsKey (string key)
		{
			return Dictionary != null && Dictionary.ContainsKey (key);
		}
		
		/// <summary>
		/// Overwrites the entry at that index without adding a new one.
		/// </summary>
		public void Replace (IMedia media)
		{
			int index = FindItemIndex (media);
			
			this [index] = media;
		}
		
		/// <summary>
		/// Returns the entry stored at that index, read before RemoveAt drops it.
		/// </summary>
		public IMedia Remove (IMedia media)
		{
			int index = FindItemIndex (media);
			
			IMedia removed = this [index];
			
			RemoveAt (index);
			
			return removed;
		}
	}
}
