using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Base of classes that hold resources: subclasses override Dispose(bool) only. Dispose runs
	/// it once with true; the finalizer runs it with false if Dispose was never called.
	/// </summary>
	public abstract class DisposableBase : IDisposable
	{
		private bool disposed;

		~DisposableBase()
		{
			DisposeOnce(false);
		}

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
