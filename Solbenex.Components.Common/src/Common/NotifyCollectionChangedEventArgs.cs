/*
 * Carries the details of one collection change: the action, the items added or removed, and the
 * index where each group starts. The constructors fill only the fields that fit the action, so for
 * any other action the item lists stay empty and both indexes stay 0. All members have public
 * setters, so a handler may rewrite the data it was given.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace Solbenex.Common
{
	#region NotifyCollectionChangedEventArgs
	/// <summary>
	/// Represents the reason for the <see cref="ObservableCollection{T}.CollectionChanged"/> event.
	/// </summary>
	public class NotifyCollectionChangedEventArgs : EventArgs
	{
		#region Private Fields

		private NotifyCollectionChangedAction action;
		private int newStartingIndex;
		private int oldStartingIndex;

		#endregion Private Fields

		/// <summary>
		/// Forwards to the four-argument constructor with index as the new index and 0 as the old
		/// index.
		/// </summary>
		public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object item, int index)
		: this (action, item, index, 0)
		{
		}

		/// <summary>
		/// Takes the action's items from a sequence and enumerates it once, copying each element in
		/// order; Move, Replace and Reset record only the action.
		/// </summary>
		public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IEnumerable items, int index)
		{
			this.action = action;

			switch (action)
			{
				case NotifyCollectionChangedAction.Add:
					newStartingIndex = index;
					foreach (var item in items)
					{
						newItems.Add(item);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					oldStartingIndex = index;
					foreach (var item in items)
					{
						oldItems.Add(item);
					}
					break;
			}
		}
		
		/// <summary>
		/// For Move, the item goes into NewItems alone and both indexes are kept; Replace records
		/// nothing but the action.
		/// </summary>
		public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object item, int newIndex, int oldIndex)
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
				case NotifyCollectionChangedAction.Move:
					oldStartingIndex = oldIndex;
					newStartingIndex = newIndex;
					newItems.Add(item);
					break;
				case NotifyCollectionChangedAction.Replace:
					break;
			}
		}

		#region Public Properties

		/// <summary>
		/// Gets the action that caused the <see cref="ObservableCollection{T}.CollectionChanged"/> event.
		/// </summary>
		public NotifyCollectionChangedAction Action
		{
			get { return action; }
			set { action = value; }
		}

		/// <summary>
		/// The field initializers run before any constructor body, so the Add calls in the
		/// constructors always find an empty list.
		/// </summary>
		private IList newItems = new Collection<object>();
		/// <summary>
		/// Gets the list of new items involved in the change.
		/// </summary>
		public IList NewItems
		{
			get { return newItems; }
			set { newItems= value;}
		}

		/// <summary>
		/// Gets the index at which the change occurred.
		/// </summary>
		public int NewStartingIndex
		{
			get { return newStartingIndex; }
			set { newStartingIndex = value; }
		}
		
		private IList oldItems = new Collection<object>();
		/// <summary>
		/// Gets the list of items affected by a Remove action.
		/// </summary>
		public IList OldItems
		{
			get { return oldItems; }
			set { oldItems = value; }
		}
		
		/// <summary>
		/// Gets the index at which the change occurred.
		/// </summary>
		public int OldStartingIndex
		{
			get { return oldStartingIndex; }
			set { oldStartingIndex = value; }
		}

		#endregion Public Properties
	} 
	#endregion NotifyCollectionChangedEventArgs
}
