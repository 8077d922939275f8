/*
 * Set-membership filter over a fixed array of 32-bit words: the supplied delegate turns each item
 * into bytes, the bytes are hashed twice with different salts, and values derived from the two
 * hashes are ORed into the words by Add and tested by Contains. Items cannot be listed, counted,
 * removed or cleared; those members throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using uint32 = System.UInt32;
using uint16 = System.UInt16;

namespace Solbenex.PersistentMediaLibrary
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security.Permissions;

	// A filter that supports probabilistic searching for filter.Contains(T item). False positives are possible
	// but never false negatives.
	public class BloomFilter<T> : ICollection<T>
	{
		private const uint32 hashKeyA = 825603;
		private const uint32 hashKeyB = 1621658;

		private readonly uint32[] bits;
		private readonly ConvertToByteArray convert;

		/// <summary>
		/// One-at-a-time style mixing: each byte is added and stirred with shifts and XORs,
		/// followed by a final avalanche step; the salt seeds the state so the two keys give
		/// different hashes.
		/// </summary>
		private static uint32 Hash(byte[] key, int len, uint32 salt)
		{
			uint32 hash = salt;

			for (int i = 0; i < len; ++i)
			{
				hash += key[i];
				hash += (hash << 10);
				hash ^= (hash >> 6);
			}

			hash += (hash << 3);
			hash ^= (hash >> 11);
			hash += (hash << 15);

			return hash;
		}

		public BloomFilter(int capacity, ConvertToByteArray convert)
		{
			// The word count is capacity divided by 3 with integer division, so capacity 30 gives
			// 10 words; a capacity below 3 gives no words, and Contains then returns true for
			// every item.
			bits = new uint32[capacity / 3];
			this.convert = convert;
		}

		public IEnumerator<T> GetEnumerator()
		{
			throw new NotSupportedException();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(T item)
		{
			byte[] array = convert(item);

			uint32 hash1 = Hash(array, array.Length, hashKeyA);
			uint32 hash2 = Hash(array, array.Length, hashKeyB);

			uint32 hash = hash1;

			// Word i receives hash1 + (i+1) * (hash1 + hash2), with unsigned arithmetic wrapping
			// on overflow.
			for (int i = 0; i < bits.Length; ++i)
			{
				hash += hash1 + hash2;

				bits[i] |= hash;
			}
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(T item)
		{
			byte[] array = convert(item);

			uint32 hash1 = Hash(array, array.Length, hashKeyA);
			uint32 hash2 = Hash(array, array.Length, hashKeyB);

			uint32 hash = hash1;

			for (int i = 0; i < bits.Length; ++i)
			{
				hash += hash1 + hash2;

				// An item counts as present only if every bit of each word's derived value is set;
				// a single missing bit is a definite no.
				if ((bits[i] & hash) != hash)
				{
					return false;
				}
			}

			return true;
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		public bool Remove(T item)
		{
			throw new NotSupportedException();
		}

		public int Count
		{
			get { throw new NotSupportedException(); }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public delegate byte[] ConvertToByteArray(T obj);
	}
}
