/*
 * Chains several enumerators into one sequence that yields every item of the first, then of the
 * next, and so on. The constructor skips null entries and keeps the rest in order, and mIndex
 * marks the enumerator now in use. MoveNext moves mIndex on as each enumerator runs out. Current
 * and Reset act on the same list, and Dispose passes disposal on to the inner enumerators.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solbenex.Components.Common
{
	public class AggregateEnumerator<T> : IEnumerator<T>
	{
		public AggregateEnumerator(IEnumerable<IEnumerator<T>> enumerators)
		{
			foreach (IEnumerator<T> e in enumerators)
			{
				if (e != null)
				{
					mEnumerators.Add(e);
				}
			}
		}
		
		~AggregateEnumerator()
		{
		    Dispose(false);
		}

		public void Dispose()
		{
		    Dispose(true);
		    GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Inner enumerators are disposed only on an explicit Dispose call; the finalizer path just
        /// sets the flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (disposing)
                {
                    // Nothing from the current class to dispose,
                    // so dispose of all the enumerators...
                    foreach (IEnumerator e in mEnumerators)
                    {
                        if (e is IDisposable)
                            ((IDisposable)e).Dispose();
                    }
                }

                mDisposed = true;
            }
        }

		public T Current
		{
			get
			{
				// Before the first MoveNext this returns the first enumerator's Current rather
				// than throwing.
				if (mIndex >= mEnumerators.Count)
				{
					throw new InvalidOperationException();
				}
				
				return mEnumerators[mIndex].Current;
			}
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			bool retVal = false;
			// Empty enumerators are skipped within one call: for [1,2], [] and [3] the calls yield
			// 1, 2 and then 3, and every later call returns false with mIndex at 3.
			while (!retVal && mIndex < mEnumerators.Count)
			{
				retVal = mEnumerators[mIndex].MoveNext();
				if (!retVal)
				{
					++mIndex;
				}
			}
			return retVal;
		}

		public void Reset()
		{
			foreach (IEnumerator e in mEnumerators)
			{
				e.Reset();
			}
			
			mIndex = 0;
		}
		
		private int mIndex = 0;
		private readonly List<IEnumerator<T>> mEnumerators = new List<IEnumerator<T>>();

	    private bool mDisposed;
	}
}
