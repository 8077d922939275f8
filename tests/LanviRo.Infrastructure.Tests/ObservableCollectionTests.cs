/*
 * Checks the change events of the project's ObservableCollection<T>. AddRange must raise a single
 * Add event rather than one per item. The indexer setter must raise one Replace event carrying the
 * old and new item, plus a PropertyChanged for "Item[]".
 */
using System.Collections.Generic;
using Xunit;

namespace LanviRo.Infrastructure.Tests
{
	public class ObservableCollectionTests
	{
		[Fact]
		public void AddRangeReportsOneAddFromTheOldCount()
		{
			var collection = new ObservableCollection<string>(new List<string> { "a", "b", "c" });
			var changes = new List<NotifyCollectionChangedEventArgs>();
			collection.CollectionChanged += (s, e) => changes.Add(e);

			collection.AddRange(new[] { "d", "e" });

			Assert.Equal(5, collection.Count);
			NotifyCollectionChangedEventArgs change = Assert.Single(changes);
			Assert.Equal(NotifyCollectionChangedAction.Add, change.Action);
			// The new items start at the old count: "d" lands at index 3 and "e" at 4.
			Assert.Equal(3, change.NewStartingIndex);
			Assert.Equal(new object[] { "d", "e" }, change.NewItems);
		}

		[Fact]
		public void SettingAnItemThroughTheIndexerReportsAReplaceWithTheOldAndNewItem()
		{
			var collection = new ObservableCollection<string>(new List<string> { "a", "b", "c" });
			var changes = new List<NotifyCollectionChangedEventArgs>();
			var properties = new List<string>();
			collection.CollectionChanged += (s, e) => changes.Add(e);
			collection.PropertyChanged += (s, e) => properties.Add(e.PropertyName);

			collection[1] = "x";

			Assert.Equal(new[] { "a", "x", "c" }, collection);
			NotifyCollectionChangedEventArgs change = Assert.Single(changes);
			Assert.Equal(NotifyCollectionChangedAction.Replace, change.Action);
			Assert.Equal(new object[] { "x" }, change.NewItems);
			Assert.Equal(new object[] { "b" }, change.OldItems);
			Assert.Equal(1, change.NewStartingIndex);
			Assert.Equal(1, change.OldStartingIndex);
			// A replace keeps the count at 3, so "Item[]" is the only property reported.
			Assert.Equal(new[] { "Item[]" }, properties);
		}
	}
}
