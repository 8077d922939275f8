/*
 * A pair of inclusive bounds over an IComparable type, with a membership test.
 */
using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Represents a range of comparable values.
	/// </summary>
	/// <typeparam name="T">A type parameter identifying the range type.</typeparam>
	public struct Range<T> where T : IComparable
	{
		/// <summary>
		/// Constructs a new range.
		/// </summary>
		/// <param name="min">The minimum value of the range.</param>
		/// <param name="max">The maximum value of the range.</param>
		public Range(T min, T max)
		{
			// Assume min less than or equal to max
			this.Min = min;
			this.Max = max;						
		}

		/// <summary>
		/// Determines if the range contains a value.
		/// </summary>
		/// <param name="value">The value to check.</param>
		/// <returns>True if the range contains the value; false otherwise.</returns>
		public bool Contains(T value)
		{
			// Both ends count: Range(1, 5) contains 1 and 5 but not 6. If Min is greater than Max
			// nothing is contained, and a default range of a reference type throws here because
			// Min is null.
			return (Min.CompareTo(value) <= 0) && (Max.CompareTo(value) >= 0);
		}

		/// <summary>
		/// The minimum value of the range.
		/// </summary>
		public T Min;

		/// <summary>
		/// The maximum value of the range.
		/// </summary>
		public T Max;
	}
}
