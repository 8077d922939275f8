using System;
using System.Collections.Generic;

namespace Solbenex.Components.Common {
	/// <summary>
	/// A basic struct for containing a pair of other objects.
	/// </summary>
	public struct Tuple<T1, T2> {
		private readonly T1 _value1;
		private readonly T2 _value2;

		/// <summary>
		/// Gets the value for the first item in the tuple.
		/// </summary>
		public T1 Value1 {
			get {
				return _value1;
			}
		}

		/// <summary>
		/// Gets the value for the second item in the tuple.
		/// </summary>
		public T2 Value2 {
			get {
				return _value2;
			}
		}

		/// <summary>
		/// Constructor for the tuple.
		/// </summary>
		/// <param name="value1">The value for the first item of the tuple.</param>
		/// <param name="value2">The value for the second item of the tuple.</param>
		public Tuple(T1 value1, T2 value2) {
			_value1 = value1;
			_value2 = value2;
		}

		/// <summary>
		/// Determines whether the specified tuple is equal to the current tuple.
		/// </summary>
		/// <param name="obj">The tuple to compare with the current tuple.</param>
		/// <returns><c>true</c> if the specified tuple is equal to the current
		/// tuple; otherwise, <c>false</c>.</returns>
		public override bool Equals(object obj) {
			// Also rejects null, because the is test is false for null.
			if (!(obj is Tuple<T1, T2>))
			{
				return false;
			}

			Tuple<T1, T2> tuple = (Tuple<T1, T2>)obj;

			// The default comparers accept null members, so two pairs holding null in the same
			// slot compare equal.
			return EqualityComparer<T1>.Default.Equals(Value1, tuple.Value1) && EqualityComparer<T2>.Default.Equals(Value2, tuple.Value2);
		}

		/// <summary>
		/// Returns the hash code for the current instance.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode() {
			// XOR is symmetric, so swapped pairs with equal values get the same hash; for example
			// (1, 2) and (2, 1) both hash to 1 ^ 2 = 3 with int hashes. Equal values in both slots
			// always hash to 0.
			return EqualityComparer<T1>.Default.GetHashCode(Value1) ^ EqualityComparer<T2>.Default.GetHashCode(Value2);
		}

		/// <summary>
		/// Converts this <see cref="Tuple&lt;T1,T2&gt;"/> to an instance of
		/// <see cref="KeyValuePair&lt;TKey,TValue&gt;"/>.
		/// </summary>
		/// <returns>A new <see cref="KeyValuePair&lt;TKey,TValue&gt;"/>.</returns>
		public KeyValuePair<T1, T2> AsKeyValuePair() {
			// KeyValuePair is a struct, so this copies both values into a new pair and never
			// fails.
			return new KeyValuePair<T1, T2>(Value1, Value2);
		}
	}
}
