using System;
using System.Collections;
using System.Collections.Generic;

namespace Solbenex.Repository
{
    /// <summary>
    /// Walks an enumerator that needs something begun before it (a device operation, for
    /// example). The begun object travels with the enumerator and is disposed, ending it, when the
    /// enumerator is disposed.
    /// </summary>
    public class InitializedEnumerator<T> : IEnumerator<T>
    {
        private readonly IEnumerator<T> enumerator;
        private IDisposable initialization;

        public InitializedEnumerator(IEnumerator<T> enumerator, IDisposable initialization)
        {
            this.enumerator = enumerator;
            this.initialization = initialization;
        }

        public T Current
        {
            get { return enumerator.Current; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return enumerator.MoveNext();
        }

        public void Reset()
        {
            enumerator.Reset();
        }

        /// <summary>
        /// Disposes the enumerator, then ends what was begun for it; a second call does nothing
        /// more.
        /// </summary>
        public void Dispose()
        {
            enumerator.Dispose();
            if (initialization != null)
            {
                initialization.Dispose();
                initialization = null;
            }
        }
    }
}
