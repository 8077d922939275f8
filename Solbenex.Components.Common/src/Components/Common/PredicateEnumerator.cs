/*
 * Wraps an enumerator and yields only the elements the predicate accepts. MoveNext advances the
 * inner enumerator until an element passes or the sequence ends, and Current reads straight from
 * the inner enumerator; disposing this object disposes the inner one once.
 */
using System.Collections;
using System.Collections.Generic;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Represents a predicate-based strongly typed enumerator.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class PredicateEnumerator<T> : IEnumerator<T>
	{
		/// <summary>
		/// Represented a method checking the predicate.
		/// </summary>
		public delegate bool PredicateDelegate(T o);

		#region Private fields
		/// <summary>
		/// Wrapped <see cref="IEnumerator{T}"/>.
		/// </summary>
		private readonly IEnumerator<T> mEnumerator;

		/// <summary>
		/// Method to check the predicate.
		/// </summary>
		PredicateDelegate mPredicate;

		/// <summary>
		/// Whenever the object is disposed or not.
		/// </summary>
		private bool mDisposed;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PredicateEnumerator{T}"/> class.
		/// </summary>
		/// <param name="enumerator">Wrapped <see cref="IEnumerator{T}"/>.</param>
		/// <param name="predicate">Method to check the predicate.</param>
		public PredicateEnumerator(IEnumerator<T> enumerator, PredicateDelegate predicate)
		{
			mEnumerator = enumerator;
			mPredicate = predicate;
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="PredicateEnumerator{T}"/> class.
		/// </summary>
		~PredicateEnumerator()
		{
			// Passes false so the finalizer never touches the inner enumerator.
			Dispose(false);
		}

		#region IEnumerator<T> Members
		
		/// <summary>
		/// See <see cref="System.Collections.Generic.IEnumerator{T}.Current"/>.
		/// </summary>
		public T Current
		{
			get
			{
				// Before the first MoveNext, or after it returns false, this is whatever the inner
				// enumerator reports.
				return mEnumerator.Current;
			}
		}
		
		#endregion
		#region IEnumerator Members

		/// <summary>
		/// See <see cref="System.Collections.IEnumerator.Current"/>.
		/// </summary>
		object IEnumerator.Current
		{
			get
			{
				return this.Current;
			}
		}

		/// <summary>
		/// See <see cref="System.Collections.IEnumerator.MoveNext()"/>.
		/// </summary>
		public bool MoveNext()
		{
			bool result = mEnumerator.MoveNext();
			// Over 1 to 5 with an even-number predicate, successive calls return true at 2, true
			// at 4, then false after rejecting 5; the predicate runs once on every inner element.
			while (result && !mPredicate(this.Current))
			{
				result = mEnumerator.MoveNext();
			}

			return result;
		}
		
		/// <summary>
		/// See <see cref="System.Collections.IEnumerator.Reset()"/>.
		/// </summary>
		public void Reset()
		{
			// Resets only the inner enumerator; the next MoveNext filters again from the start.
			mEnumerator.Reset();
		}
		
		#endregion
		#region IDisposable Members

		/// <summary>
		/// See <see cref="System.IDisposable.Dispose()"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing">Specifies if the object is being disposed manually.</param>
		private void Dispose(bool disposing)
		{
			// The flag turns repeated Dispose calls into no-ops.
			if (!mDisposed)
			{
				if (disposing && mEnumerator != null)
				{
					(mEnumerator as System.IDisposable)?.Dispose();
				}
				mDisposed = true;
			}
		}

		#endregion
	}
}
