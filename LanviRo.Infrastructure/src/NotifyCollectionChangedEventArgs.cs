using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LanviRo.Infrastructure
{
	/// <summary>
	/// Add fills NewItems, Remove fills OldItems, and the Replace constructor fills both with the
	/// one index; any other action leaves both lists empty and both indexes 0.
	/// </summary>
	public class NotifyCollectionChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Never replaced, so NewItems and OldItems are never null, only empty when unused.
		/// </summary>
		private IList newItems = new Collection<object>();
		private IList oldItems = new Collection<object>();

		private NotifyCollectionChangedAction action;

		private int newStartingIndex;

		private int oldStartingIndex;

		public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object item, int index)
			: this(action, item, index, 0)
		{
		}

		/// <summary>
		/// Items are enumerated once and copied, so later changes to the source sequence are not
		/// reflected.
		/// </summary>
		public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IEnumerable items, int index)
		{
			this.action = action;
			switch (action)
			{
				case NotifyCollectionChangedAction.Add:
					newStartingIndex = index;
					foreach (object litem in items)
					{
						newItems.Add(litem);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					oldStartingIndex = index;
					foreach (object litem in items)
					{
						oldItems.Add(litem);
					}
					break;
			}
		}

		/// <summary>
		/// Add keeps only newIndex and Remove only oldIndex; the other index is dropped.
		/// </summary>
		public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object item, int newIndex,
											  int oldIndex)
		{
			this.action = action;
			switch (action)
			{
				case NotifyCollectionChangedAction.Add:
					newStartingIndex = newIndex;
					newItems.Add(item);
					break;
				case NotifyCollectionChangedAction.Remove:
					oldStartingIndex = oldIndex;
					oldItems.Add(item);
					break;
			}
		}

		/// <summary>
		/// A Replace at one index: the new item in NewItems, the item it replaced in OldItems, and
		/// both starting indexes set to that index.
		/// </summary>
		public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem,
											  int index)
		{
			this.action = action;
			newStartingIndex = index;
			oldStartingIndex = index;
			newItems.Add(newItem);
			oldItems.Add(oldItem);
		}

		public NotifyCollectionChangedAction Action
		{
			get { return action; }
			set { action = value; }
		}

		public IList NewItems
		{
			get { return newItems; }
		}

		public int NewStartingIndex
		{
			get { return newStartingIndex; }
			set { newStartingIndex = value; }
		}

		public IList OldItems
		{
			get { return oldItems; }
		}

		public int OldStartingIndex
		{
			get { return oldStartingIndex; }
			set { oldStartingIndex = value; }
		}
	}
}
