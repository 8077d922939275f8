/*
 * Checks two things about BufferedListAdder: disposing it pushes its partial batch into the list,
 * and an adder left undisposed is collected without pushing anything.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xunit;

namespace LanviRo.Infrastructure.Tests
{
	public class BufferedListAdderTests
	{
		[Fact]
		public void DisposeFlushesThePartialBatchAndAnUndisposedAdderIsCollectedQuietly()
		{
			var list = new ObservableCollection<string>();
			using (var adder = new BufferedListAdder<string>(10, list))
			{
				adder.Add("a");
				// One item is below the batch size of 10, so nothing reaches the list until
				// Dispose.
				Assert.Empty(list);
			}
			Assert.Equal(new[] { "a" }, list);

			// A library view marshals each batch to its list view, which is gone when the adder is collected.
			var view = new ListView();
			var items = new ObservableCollection<string>();
			// If any batch reached items, this handler would call BeginInvoke on the disposed
			// view.
			items.CollectionChanged += (s, e) => view.BeginInvoke(new MethodInvoker(() => { }));
			view.Dispose();
			LeaveUndisposed(items);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.Empty(items);
		}

		/// <summary>
		/// Kept out of line so that no reference to the adder survives in the caller's frame when
		/// GC.Collect runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void LeaveUndisposed(ObservableCollection<string> items)
		{
			new BufferedListAdder<string>(10, items).Add("b");
		}
	}
}
