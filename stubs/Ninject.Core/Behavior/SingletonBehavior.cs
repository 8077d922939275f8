// Stands in for Ninject 1.x (not served on NuGet): binding behaviors. A binding without one builds a
// new instance per request; SingletonBehavior keeps the first instance for the kernel's lifetime.
using System;

namespace Ninject.Core.Behavior
{
    public interface IBehavior : IDisposable
    {
        /// <summary>Returns the instance for a request; create builds a new one.</summary>
        object Resolve(Func<object> create);
    }

    public class SingletonBehavior : IBehavior
    {
        private readonly object syncRoot = new object();
        private object instance;

        public object Resolve(Func<object> create)
        {
            lock (syncRoot)
            {
                if (instance == null)
                    instance = create();
                return instance;
            }
        }

        /// <summary>Disposes the kept instance if it is disposable.</summary>
        public void Dispose()
        {
            object kept;
            lock (syncRoot)
            {
                kept = instance;
                instance = null;
            }

            IDisposable disposable = kept as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
