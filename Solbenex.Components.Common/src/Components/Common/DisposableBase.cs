using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Base of classes that hold resources: subclasses override Dispose(bool) only. Dispose runs
	/// it once with true. It has no finalizer: subclasses flush to controls and write files in
	/// Dispose(bool), which must not run on the finalizer thread after those are gone.
	/// </summary>
	public abstract class DisposableBase : IDisposable
	{
		private bool disposed;

		public void Dispose()
		{
			DisposeOnce(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		private void DisposeOnce(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
				Dispose(disposing);
			}
		}
	}
}
