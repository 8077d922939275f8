/*
 * Holds bytes in a fixed-size circular array: mHead is the index of the oldest byte, mCount how
 * many are stored, and Tail the first free slot after them. Write appends as much as fits,
 * WriteOver drops the oldest bytes to make room, Peek copies from the head without consuming, and
 * Read is a Peek that then advances the head. Capacity is set by the constructor and no public
 * method changes it.
 */
using System;

namespace Solbenex.Components.Common
{
    public class RingBuffer
    {
        /// <summary>
        /// 2^19, that is 524288 bytes.
        /// </summary>
        private static int mDefaultInitialCapacity = (int)Math.Pow(2, 19);
		/// <summary>
		/// Internal buffer where data is held.
		/// </summary>
		private byte[] mBuffer;

		/// <summary>
		/// Head pointer.
		/// </summary>
		private int mHead;

		/// <summary>
		/// Number of held bytes.
		/// </summary>
		private int mCount;

		/// <summary>
		/// Implements a ring (failover) buffer.
		/// </summary>
		public RingBuffer() 
		{
			mBuffer = new byte[mDefaultInitialCapacity];
		}
		
        /// <summary>
        /// Implements a ring (failover) buffer.
        /// With custom initial capacity.
        /// </summary>
        public RingBuffer(int initialCapacity)
		{
			// A capacity of 0 makes later modulo operations by mBuffer.Length throw a
			// DivideByZeroException.
			mBuffer = new byte[initialCapacity];
        }

		/// <summary>
		/// Reads a content of the ring buffer.
		/// </summary>
		/// <returns><see cref="System.Byte"/>[] buffer.</returns>
		public byte[] Read()
		{
			byte[] buffer = new byte[this.Length];
			this.Read(buffer, 0, this.Length);
			return buffer;
		}

		/// <summary>
		/// Reads data from ring buffer with offset.
		/// </summary>
		/// <param name="buffer">Buffer to read into.</param>
		/// <param name="offset">Offset in buffer to start write at.</param>
		/// <param name="count">Bytes to write.</param>
		/// <returns>An actual number of bytes written to the buffer.</returns>
		public int Read(byte[] buffer, int offset, int count)
		{
			// Peek clamps count to what is stored, and moving the head consumes those bytes: with
			// capacity 8, head 6 and 4 stored, reading 3 leaves head (6 + 3) % 8 = 1 and 1 byte
			// stored. A null buffer discards bytes without copying.
			count = this.Peek(buffer, offset, count);
			mHead = (mHead + count) % mBuffer.Length;
			mCount -= count;
			return count;
		}

		/// <summary>
		/// Writes data to ring buffer.
		/// </summary>
		/// <param name="buffer">Buffer to write from.</param>
		/// <returns>An actual number of bytes written to the ring buffer.</returns>
		public int Write(byte[] buffer)
		{
			return this.Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Writes data to ring buffer with offset.
		/// </summary>
		/// <param name="buffer">Buffer to write from.</param>
		/// <param name="offset">Offset in buffer to start read from.</param>
		/// <param name="count">Bytes to read.</param>
		/// <returns>An actual number of bytes written to the ring buffer.</returns>
		public int Write(byte[] buffer, int offset, int count)
		{
			// Writes never overwrite stored data; anything past the free space is left out, and
			// the return value shows how much went in.
			count = Math.Min(count, this.FreeCapacity);
			int virtualTail = mBuffer.Length;
			// When the stored bytes reach or pass the array end, the free space lies between Tail
			// and mHead, so it ends at mHead; otherwise it runs from Tail to the array end and
			// then on from index 0.
			if (mHead + mCount >= mBuffer.Length)
			{
				virtualTail = mHead;
			}

			// With capacity 8, head 2 and 3 stored, writing 5 bytes puts 3 at indexes 5 to 7 and 2
			// at indexes 0 and 1.
			int first = Math.Min(virtualTail - this.Tail, count);
			int second = count - first;
			Array.Copy(buffer, offset, mBuffer, this.Tail, first);
			Array.Copy(buffer, offset + first, mBuffer, 0, second);

			mCount += count;
			return count;
		}

		/// <summary>
		/// Writes data to ring buffer with offset.
		/// Always write specified number of bytes (last data in the buffer) regardless of free capacity.
		/// </summary>
		/// <param name="buffer">Buffer to write from.</param>
		/// <param name="offset">Offset in buffer to start read from.</param>
		/// <param name="count">Bytes to read.</param>
		/// <returns>An actual number of bytes written to the ring buffer.</returns>
		public int WriteOver(byte[] buffer, int offset, int count)
		{
			// Only the last Capacity bytes of the input are kept: with capacity 8 and 12 bytes,
			// offset moves on by 4 and 8 bytes are written.
			if (count > this.Capacity)
			{	// The buffer is too small, overwrite.
				offset += count - this.Capacity;
				count = this.Capacity;
			}

			if (this.FreeCapacity < count)
			{	// Re-arrange to make room
				// Drops the oldest stored bytes. Since count is at most Capacity, get never
				// exceeds the stored count: with capacity 8, 6 stored and 5 to write, the 3 oldest
				// bytes go and all 5 fit.
				int get = Math.Min(count - this.FreeCapacity, this.Capacity);
				this.Free(get);
			}

			return this.Write(buffer, offset, count);
		}

		/// <summary>
		/// Gets an actual number of bytes stored in the buffer.
		/// </summary>
		public int Length
		{
			get
			{
				return mCount;
			}
		}

		/// <summary>
		/// Gets a maxium capacity of the ring buffer.
		/// </summary>
		public int Capacity
		{
			get
			{
				return mBuffer.Length;
			}
		}

		/// <summary>
		/// Gets a free space in the current buffer.
		/// </summary>
		public int FreeCapacity
		{
			get
			{
				return mBuffer.Length - this.Length;
			}
		}

		/// <summary>
		/// Peeks a number of specified bytes from the buffer with offset.
		/// </summary>
	        /// <param name="buffer">Buffer to write into.</param>
		/// <param name="offset">Offset in buffer to start write at.</param>
		/// <param name="count">Bytes to write.</param>
		/// <returns>An actual number of bytes that were written into the buffer.</returns>
		public int Peek(byte[] buffer, int offset, int count)
		{
			// Always peek from the beginning of the buffer
			return this.Peek(0, buffer, offset, count);
		}

		/// <summary>
		/// Peeks a number of specified bytes from the buffer with offset.
		/// </summary>
		/// <param name="sourceOffset">Source of the offset of the ring buffer.</param>
		///<param name="buffer">Buffer to write into.</param>
		/// <param name="offset">Offset in buffer to start write at.</param>
		/// <param name="count">Bytes to write.</param>
		/// <returns>An actual number of bytes that were written into the buffer.</returns>
		public int Peek(int sourceOffset, byte[] buffer, int offset, int count)
		{
			// Clamped to the stored count and then to what lies after sourceOffset.
			count = Math.Min(count, mCount);
			if (sourceOffset + count > mCount)
			{
				count = mCount - sourceOffset;
			}

			if (buffer != null)
			{
				int head = (mHead + sourceOffset) % mBuffer.Length;
				// Calculate virtual tail (i.e. end of used buffer without gap)
				int virtualTail = mBuffer.Length;
				// With capacity 8, head 6 and 4 stored, the data wraps, so a full peek copies
				// indexes 6 and 7 and then 0 and 1.
				if (head + mCount < mBuffer.Length)
				{
					virtualTail = this.Tail;
				}

				// Copy the buffer, wrapping around to the start of the circle if needed
				int first = Math.Min(virtualTail - head, count);
				int second = count - first;
				Array.Copy(mBuffer, head, buffer, offset, first);
				Array.Copy(mBuffer, 0, buffer, offset + first, second);
			}
			return count;
		}

		/// <summary>
		/// Clears a content of the ring buffer.
		/// </summary>
		public void Clear()
		{
			// Only the indexes are reset; old bytes stay in the array until later writes overwrite
			// them.
			mHead = 0;
			mCount = 0;
		}

		#region Private Methods

		/// <summary>
		/// Free specified number of bytes in buffer.
		/// </summary>
		/// <param name="count">A number of bytes to free.</param>
		/// <returns>An actual number of bytes freed.</returns>
		private int Free(int count)
		{
			// Clamps to the array length, not to the stored count; WriteOver asks for no more than
			// is stored, so mCount stays at zero or above.
			count = Math.Min(count, mBuffer.Length);
			mHead = (mHead + count) % mBuffer.Length;
			mCount -= count;
			return count;
		}

		/// <summary>
		/// Ensures that buffer has free capacity.
		/// </summary>
		/// <param name="count">A number of free capacities.</param>
		private void EnsureAdditionalCapacity(int count)
		{
			if (mBuffer == null)
			{	// No buffer allocated yet
				mBuffer = new byte[count];
			}
            
			// Not enough capacity
			else if (mBuffer.Length - mCount < count)
			{	// Need expanding
				byte[] newBuffer = new byte[mCount + count];
				mBuffer.CopyTo(newBuffer, 0);

				int first = Math.Min(mBuffer.Length - mHead, mCount);
				Array.Copy(mBuffer, mHead, newBuffer, 0, first);
				Array.Copy(mBuffer, 0, newBuffer, first, mCount - first);
			
				mBuffer = newBuffer;
				mHead = 0;
			}
		}
        
		/// <summary>
		/// Gets tail position without gap.
		/// </summary>
		private int Tail
		{
			get
			{
				// When the buffer is full this equals mHead.
				return (mHead + mCount) % mBuffer.Length;
			}
		}

		#endregion
	}
}
