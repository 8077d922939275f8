/*
 * Extends Collection<T> so each insert, removal, move and assignment raises PropertyChanged for
 * "Count" and "Item[]" as needed, and then CollectionChanged. Every change holds the private lock
 * only around the base list operation; events are raised after the lock is released, on the
 * calling thread. AddRange inserts through the base method directly so that one set of
 * notifications covers the whole batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Solbenex.Common
{
	public class ObservableCollection<T> : Collection<T>, INotifyCollectionChanged, INotifyPropertyChanged, IObservableCollection
	{
		#region Private Fields

		private static string countName = "Count";
		private static string itemName = "Item[]";

		private readonly object syncRoot = new object();

		#endregion Private Fields
		#region Constructors

		public ObservableCollection()
		{
		}

		/// <summary>
		/// Copies the source into a new list sized to its count, so later changes to the caller's
		/// list are not seen here, and adding through Items raises no events.
		/// </summary>
		public ObservableCollection(List<T> list)
			: base((list != null) ? new List<T>(list.Count) : list)
		{
			if (list != null)
			{
				foreach (T item in list)
				{
					this.Items.Add(item);
				}
			}
		}

		#endregion Constructors
		#region Public Methods

		public void AddRange(IEnumerable<T> items)
		{
			// The count before insertion becomes the event's starting index: with 3 items stored
			// and 2 added, NewStartingIndex is 3.
			int count = Count;
			lock (syncRoot)
			{
				foreach (T item in items)
				{
					base.InsertItem(Count, item);
				}
			}
			OnPropertyChanged(countName);
			OnPropertyChanged(itemName);
			// The sequence is enumerated twice, once by the loop above and once when the event
			// arguments copy it.
			OnCollectionChanged(NotifyCollectionChangedAction.Add, items, count);			
		}
		
		public int Count
		{
			get { return Items.Count; }
		}

		public void Move(int oldIndex, int newIndex)
		{
			MoveItem(oldIndex, newIndex);
		}

		#endregion Public Methods
		#region Protected Methods

		protected override void InsertItem(int index, T item)
		{
			lock (syncRoot)
			{
				base.InsertItem(index, item);
			}
			OnPropertyChanged(countName);
			OnPropertyChanged(itemName);
			OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
		}

		protected override void RemoveItem(int index)
		{
			// Read before removal so the event can report the item that was taken out.
			T removedItem = this[index];
			lock (syncRoot)
			{
				base.RemoveItem(index);
			}
			OnPropertyChanged(countName);
			OnPropertyChanged(itemName);
			// The 0 fills the unused new index, so OldStartingIndex carries the removed position.
			OnCollectionChanged(NotifyCollectionChangedAction.Remove, removedItem, 0, index);
		}

		/// <summary>
		/// newIndex is taken in the list after the removal: for [a, b, c], Move(0, 2) removes a to
		/// give [b, c], then inserts at 2 to give [b, c, a]. Count does not change, so only
		/// "Item[]" is reported.
		/// </summary>
		protected virtual void MoveItem(int oldIndex, int newIndex)
		{
			T item = this[oldIndex];
			lock (syncRoot)
			{
				base.RemoveItem(oldIndex);
				base.InsertItem(newIndex, item);
			}
			OnPropertyChanged(itemName);
			OnCollectionChanged(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex);
		}

		/// <summary>
		/// A replacement raises only the "Item[]" notification and no CollectionChanged event.
		/// </summary>
		protected override void SetItem(int index, T item)
		{
			lock (syncRoot)
			{
				base.SetItem(index, item);
			}
			OnPropertyChanged(itemName);
		}

		#endregion Protected Methods
		#region Events

		public event NotifyCollectionChangedEventHandler CollectionChanged;
		
		private void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		private void OnCollectionChanged(NotifyCollectionChangedAction action, T item, int index)
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
		}

		private void OnCollectionChanged(NotifyCollectionChangedAction action, IEnumerable<T> items, int index)
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, (IEnumerable)items, index));
		}
		
		private void OnCollectionChanged(NotifyCollectionChangedAction action, T item, int newIndex, int oldIndex)
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, newIndex, oldIndex));
		}

		#endregion Events

		#region Notify Property Members

		/// <summary>
		/// Multicast event for property change notifications.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called when something has changed.
		/// </summary>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// With no subscribers nothing happens; handlers run synchronously before the mutating
			// method returns.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}
		#endregion

		#region Notify Collection Member
		/// <summary>
		/// Called when the collection has changed.
		/// </summary>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, e);
			}
		}
		#endregion
	}
}
