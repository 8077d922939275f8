/*
 * Checks that AddRange raises a single Add notification for the whole range.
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
			// With three items already present, the new ones start at index 3 (the count before
			// the call), and the count becomes 5.
			Assert.Equal(3, change.NewStartingIndex);
			Assert.Equal(new object[] { "d", "e" }, change.NewItems);
		}
	}
}
