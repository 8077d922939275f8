namespace Solbenex.Repository {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	using Solbenex.Components.Common;

	/// <summary>
	/// Base class for all keyed collections
	/// </summary>
	public abstract class KeyedCollectionBase<TKey, TItem> : KeyedCollection<TKey, TItem> where TItem : class {
		/// <summary>
		/// Default constructor
		/// </summary>
		protected KeyedCollectionBase() : base() {
		}

		protected KeyedCollectionBase(IEqualityComparer<TKey> equalityComparer) : base(equalityComparer) {
		}

		/// <summary>
		/// An item that fails to add, for example a null item or a duplicate key, is logged and
		/// skipped. The rest are still added.
		/// </summary>
		public void AddRange(IEnumerable<TItem> list) {
			foreach (TItem item in list) {
				try {
					Add(item);
				} catch(Exception e) {
					ErrorLog.Default.WriteError(e, "AddRange");
				}
			}
		}

		/// <summary>
		/// The position of the item whose key equals the given item's key, so a new instance of an
		/// item finds the stored one; -1 when no item has that key.
		/// </summary>
		public int FindItemIndex(TItem item) {
			TKey key = GetKeyForItem(item);
			for (int i = 0; i < Items.Count; i++) {
				if (Comparer.Equals(GetKeyForItem(Items[i]), key)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Sorts the collection
		/// </summary>
		/// <param name="comparer"></param>
		public void Sort(IComparer<TItem> comparer) {
			// Sorting does nothing unless Items is a List. The key lookup is unaffected because it
			// maps keys to items, not to positions.
			List<TItem> list = Items as List<TItem>;
			if(list != null) {
				list.Sort(comparer);
			}
		}
	}
}
