/*
 * Carries the indices of the rows being moved and the index where they are dropped.
 */
using System;
using System.Collections;

namespace LanviRo.Desktop.Controls
{
	public class ReorderListEventArgs : EventArgs
	{
		public IList IndecesToMove { get; private set; }

		public int DropIndex { get; private set; }

		public ReorderListEventArgs(ICollection indecesToMove, int dropIndex)
		{
			// Copies the indices so later selection changes don't alter the event data.
			IndecesToMove = new ArrayList(indecesToMove);
			DropIndex = dropIndex;
		}
	}
}
