using System;
using System.Collections;
using System.Collections.Generic;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Makes an enumerator usable in foreach and LINQ. The enumerator is handed out once; a second
	/// GetEnumerator call gets the same enumerator reset.
	/// </summary>
	public class Enumerable<T> : IEnumerable<T>
	{
		private readonly IEnumerator<T> enumerator;
		private bool handedOut;

		public Enumerable(IEnumerator<T> enumerator)
		{
			this.enumerator = enumerator;
		}

		public IEnumerator<T> GetEnumerator()
		{
			if (handedOut)
			{
				enumerator.Reset();
			}
			handedOut = true;
			return enumerator;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// An enumerator without items.
	/// </summary>
	public class EmptyEnumerator<T> : IEnumerator<T>
	{
		public T Current
		{
			get { throw new InvalidOperationException(); }
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			return false;
		}

		public void Reset()
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Walks a source enumerator and makes each item into a result through the factory, when the
	/// item is reached.
	/// </summary>
	public class FactoryEnumerator<TResult, TSource> : IEnumerator<TResult>
	{
		/// <summary>
		/// Makes the result for one source item.
		/// </summary>
		public delegate TResult FactoryDelegate(TSource source);

		private readonly IEnumerator<TSource> source;
		private readonly FactoryDelegate factory;
		private TResult current;
		private bool hasCurrent;

		public FactoryEnumerator(IEnumerator<TSource> source, FactoryDelegate factory)
		{
			this.source = source;
			this.factory = factory;
		}

		public TResult Current
		{
			get
			{
				if (!hasCurrent)
				{
					throw new InvalidOperationException();
				}
				return current;
			}
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			hasCurrent = source.MoveNext();
			current = hasCurrent ? factory(source.Current) : default(TResult);
			return hasCurrent;
		}

		public void Reset()
		{
			source.Reset();
			hasCurrent = false;
			current = default(TResult);
		}

		public void Dispose()
		{
			source.Dispose();
		}
	}
}
