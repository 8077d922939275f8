/*
 * Yields the object ids of one parent's children by pulling them from the COM id enumerator one at
 * a time. Reset, which the constructor also calls, releases any earlier enumerator and starts
 * EnumObjects again. MoveNext asks for the next id each time the index reaches the count last
 * returned, and ends when a request returns zero. Dispose releases the COM enumerator once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace Solbenex.Components.Device
{
	class WpdObjectEnumerator : IEnumerator<String>
	{
		/// <summary>
		/// The count must stay 1 because objectIds holds a single string.
		/// </summary>
		private const int batchCount = 1;
		private int index = -1;

		private readonly IPortableDeviceContent content;
		private readonly string parentObjectId;

		private IEnumPortableDeviceObjectIDs objectIdEnumerator;
		private uint endIndex;
		private string objectIds;

		public WpdObjectEnumerator(IPortableDeviceContent content, string parentObjectId)
		{
			this.content = content;
			this.parentObjectId = parentObjectId;
			Reset();
		}

		private bool IsDone
		{
			// After Reset, endIndex is 0. The first MoveNext moves the index to 0, which is not
			// below 0, so it fetches: a count of 1 sets the index to 0 and yields the id, while a
			// count of 0 leaves it done and MoveNext returns false.
			get { return index >= (long)endIndex; }
		}

		public String Current
		{
			get
			{
				return objectIds;
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			index++;

			if (IsDone)
			{
				// endIndex receives the number of ids actually fetched.
				objectIdEnumerator.Next((uint)batchCount, out objectIds, ref endIndex);
				index = 0;
			}

			return !IsDone;
		}

		public void Reset()
		{
			index = -1;
			endIndex = 0;
			
			if (objectIdEnumerator != null) {
				Marshal.ReleaseComObject(objectIdEnumerator);
			}
			// Flags 0 and a null filter ask for all children of parentObjectId.
			content.EnumObjects(0, parentObjectId, null, out objectIdEnumerator);
		}

		private bool disposed;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		private void Dispose(bool disposing)
		{
			// Only the first call releases the enumerator, and the disposing flag is not
			// consulted.
			if (!this.disposed)
			{
				Marshal.ReleaseComObject(objectIdEnumerator);
				disposed = true;
			}
		}
	}
}
