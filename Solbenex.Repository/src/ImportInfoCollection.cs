namespace Solbenex.Repository {
	using System.Collections.Generic;

	/// <summary>
	/// Represents a collection of IImportInfo
	/// </summary>
	public class ImportInfoCollection : KeyedCollectionBase<int, IImportInfo> {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ImportInfoCollection() : base() {
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="other">Other list</param>
		public ImportInfoCollection(IEnumerable<IImportInfo> other) {
			// Unlike AddRange, a duplicate id throws here.
			foreach (IImportInfo importInfo in other) {
				Add(importInfo);
			}
		}

		#region KeyedCollectionBase overrides
		protected override int GetKeyForItem(IImportInfo item) {
			return item.Id;
		}
		#endregion
		
		/// <summary>
		/// Returns true if the collection contains the key
		/// </summary>
		public bool ContainsKey(int key) {
			// Dictionary stays null until the first item is added, so an empty collection returns
			// false.
			return Dictionary != null && Dictionary.ContainsKey(key);
		}
		/// <summary>
		/// Replaces item if it already exist in the collection
		/// </summary>
		public void Replace(IImportInfo importInfo) {
			int itemIndex = FindItemIndex(importInfo);
			// SetItem updates the key lookup as well as the list.
			SetItem(itemIndex, importInfo);
		}
		/// <summary>
		/// Removes item from the collection
		/// </summary>
		public void Remove(IImportInfo importInfo) {
			int itemIndex = FindItemIndex(importInfo);
			RemoveAt(itemIndex);
		}
	}
}
