/*
 * Collects items in a locked list and moves them in batches into the target ObservableCollection
 * whenever the buffered count reaches the flush threshold, or when Flush or Dispose is called
 * explicitly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solbenex.Components.Common;

namespace LanviRo.Infrastructure
{
	public class BufferedListAdder<T> : DisposableBase
	{
		private const int kMaxBufferSize = 2000;

		private readonly ObservableCollection<T> targetList;
		private readonly List<T> buffer;

		public BufferedListAdder(ObservableCollection<T> targetList) : this(kMaxBufferSize, targetList)
		{
		}

		private int flushCount = kMaxBufferSize;
		public BufferedListAdder(int flushCount, ObservableCollection<T> targetList)
		{
			this.flushCount = flushCount;
			this.targetList = targetList;
			buffer = new List<T>(kMaxBufferSize);
		}

		public int FlushCount
		{
			get { return flushCount; }
			// Caps the threshold at the buffer's current capacity: with capacity 2000, setting
			// 5000 stores 2000. The constructor does not apply this cap.
			set { flushCount = Math.Min(value, buffer.Capacity); }
		}

		public void Add(T item)
		{
			lock (buffer)
			{
				buffer.Add(item);
				// Flush takes the same lock again, which Monitor allows on the thread that already
				// holds it.
				if (buffer.Count >= flushCount)
					Flush();
			}
		}

		public void Flush()
		{
			lock (buffer)
			{
				targetList.AddRange(buffer);
				buffer.Clear();
			}
		}

		protected override void Dispose(bool disposing)
		{
			Flush();
		}
	}
}
