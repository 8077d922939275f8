/*
 * Wraps a list in a Collection<T> that raises property and collection notifications for each
 * insert, removal and replacement made through the collection's own methods. Each change takes a
 * private lock only around the list update, then raises "Count" and "Item[]" property events and
 * one collection event. AddRange inserts through the base method and reports the whole batch as a
 * single Add event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LanviRo.Infrastructure
{
	public class ObservableCollection<T> : Collection<T>, INotifyCollectionChanged, INotifyPropertyChanged, IObservableItems
	{
		public ObservableCollection() : base()
		{
		}
		/// <summary>
		/// The source is copied into a new List sized to its count, so later changes to the passed
		/// list do not reach this collection.
		/// </summary>
		public ObservableCollection(IList<T> list) : base((list != null)? new List<T>(list.Count) : (IList<T>)(null))
		{
			IList<T> items = this.Items;
			if ((list != null) && (items != null))
			{
				foreach (T t in list)
				{
					items.Add(t);
				}
			}
		}
		public void AddRange(IEnumerable<T> items)
		{
			// The count before insertion becomes the start index of the batch event; with 3 items
			// held and 2 added, the event reports index 3.
			int count = this.Count;
			bool lockTaken = false;
			object obj = null;
			try
			{
				System.Threading.Monitor.Enter(obj = this.syncRoot, ref lockTaken);
				foreach (T t in items)
				{
					try
					{
						// Calls the base method rather than the override, so no per-item events
						// fire and only the single batch event follows.
						base.InsertItem(this.Count, t);
					}
					catch (IndexOutOfRangeException ex)
					{
						// An item that fails with this exception is logged and skipped, and the
						// loop goes on with the remaining items.
						Solbenex.Components.Common.ErrorLog.Default.WriteError(ex, "LanviRo.Infrastructure.ObservableCollection.AddRange()");
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
			this.OnPropertyChanged(ObservableCollection<T>.countName);
			this.OnPropertyChanged(ObservableCollection<T>.itemName);
			this.OnCollectionChanged(NotifyCollectionChangedAction.Add, items, count);
		}
		/// <summary>
		/// Returns the first match, or default(T) when nothing matches, so a matching item equal to
		/// default(T) cannot be told apart from no match.
		/// </summary>
		public T Find(Predicate<T> predicate)
		{
			T t = default(T);
			foreach (T t1 in base.Items)
			{
				if (predicate(t1))
				{
					t = t1;
					break;
				}
			}
			return t;
		}
		public int Count
		{
			get
			{
				return base.Items.Count;
			}
		}
		/// <summary>
		/// Exposes the inner list directly; edits made through it skip the lock and raise no
		/// notifications.
		/// </summary>
		public IList<T> Items
		{
			get
			{
				return base.Items;
			}
		}
		private readonly object syncRoot = new object();
		protected override void InsertItem(int index, T item)
		{
			bool lockTaken = false;
			object obj = null;
			try
			{
				System.Threading.Monitor.Enter(obj = this.syncRoot, ref lockTaken);
				base.InsertItem(index, item);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
			// Notifications are raised after the lock is released, so handlers run without holding
			// it.
			this.OnPropertyChanged(ObservableCollection<T>.countName);
			this.OnPropertyChanged(ObservableCollection<T>.itemName);
			this.OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
		}
		protected override void RemoveItem(int index)
		{
			// The item is read before removal so the Remove event can carry it.
			T t1 = base[index];
			bool lockTaken = false;
			object obj = null;
			try
			{
				System.Threading.Monitor.Enter(obj = this.syncRoot, ref lockTaken);
				base.RemoveItem(index);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
			this.OnPropertyChanged(ObservableCollection<T>.countName);
			this.OnPropertyChanged(ObservableCollection<T>.itemName);
			this.OnCollectionChanged(NotifyCollectionChangedAction.Remove, t1, 0, index);
		}
		protected override void SetItem(int index, T item)
		{
			// The item is read before it is replaced so the Replace event can carry it.
			T oldItem = base[index];
			bool lockTaken = false;
			object obj = null;
			try
			{
				System.Threading.Monitor.Enter(obj = this.syncRoot, ref lockTaken);
				base.SetItem(index, item);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
			this.OnPropertyChanged(ObservableCollection<T>.itemName);
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
		}
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, e);
			}
		}
		private void OnPropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}
		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (this.CollectionChanged != null)
			{
				this.CollectionChanged(this, e);
			}
		}
		private void OnCollectionChanged(NotifyCollectionChangedAction action, T item, int index)
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
		}
		private void OnCollectionChanged(NotifyCollectionChangedAction action, IEnumerable<T> items, int index)
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, items, index));
		}
		private void OnCollectionChanged(NotifyCollectionChangedAction action, T item, int newIndex, int oldIndex)
		{
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, newIndex, oldIndex));
		}
		#region INotifyCollectionChanged & INotifyPropertyChanged Members
		public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
		/// <summary>
		/// "Item[]" names the indexer; SetItem raises only this one, since a replacement leaves the
		/// count unchanged.
		/// </summary>
		private static string countName = "Count";
		private static string itemName = "Item[]";
	}
}
