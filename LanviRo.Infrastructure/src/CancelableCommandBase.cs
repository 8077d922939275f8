/*
 * Runs a subclass's ExecuteCommand under a lock and tracks its ExecutionStatus. It raises Begin,
 * Completed, Canceled and CommandError by posting through an AsyncOperation created at
 * construction. Cancel only flips Status, so the work itself must poll IsCanceled. The final
 * status then decides which event is posted.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Solbenex.Components.Common;

namespace LanviRo.Infrastructure
{
	public abstract class CancelableCommandBase : DisposableBase, ICancelableCommand
	{
		private readonly object syncObject = new object();
		private readonly AsyncOperation asyncOperation;
		private readonly SendOrPostCallback onCanceledDelegate;
		private readonly SendOrPostCallback onCompletedDelegate;
		private readonly SendOrPostCallback onErrorDelegate;
		private readonly SendOrPostCallback onBeginDelegate;

		protected CancelableCommandBase()
		{
			Status = ExecutionStatus.Initialized;
			// Captures the SynchronizationContext current at construction, so the posted events
			// run on that context, such as a UI thread, instead of the executing thread.
			asyncOperation = AsyncOperationManager.CreateOperation(this);
			onCanceledDelegate = OnCanceled;
			onCompletedDelegate = OnCompleted;
			onErrorDelegate = OnError;
			onBeginDelegate = OnBegin;
		}

		public ExecutionStatus Status { get; private set; }

		protected bool IsCanceled
		{
			get { return Status == ExecutionStatus.Canceled; }
		}

		#region ICancelableCommand Members

		public void Execute()
		{
			// A thread's name can be set only once, so an already-named pool thread keeps its
			// name.
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = GetType().Name;

			lock (syncObject)
			{
				// A Cancel that arrives before Execute leaves Status at Canceled, so
				// ExecuteCommand is skipped and the finally block posts Canceled instead.
				if (Status != ExecutionStatus.Canceled)
					Status = ExecutionStatus.Executing;

				try
				{
					if (Status != ExecutionStatus.Canceled)
					{
						asyncOperation.Post(onBeginDelegate, null);
						ExecuteCommand();
					}
				}
				catch (COMException exception)
				{
					Status = ExecutionStatus.Error;
					ErrorLog.Default.WriteError(exception, GetType().FullName + ".Execute()");
					asyncOperation.Post(onErrorDelegate, exception);
				}
				catch (InvalidComObjectException exception)
				{
					Status = ExecutionStatus.Error;
					ErrorLog.Default.WriteError(exception, GetType().FullName + ".Execute()");
					asyncOperation.Post(onErrorDelegate, exception);
				}
				catch (CancelException exception)
				{
					// Cancellation by exception is logged but not reported through CommandError.
					// The finally block posts Canceled instead.
					Status = ExecutionStatus.Canceled;
					ErrorLog.Default.WriteError(exception, GetType().FullName + ".Execute()");
				}
				catch (ThreadAbortException exception)
				{
					Status = ExecutionStatus.Canceled;
					// ResetAbort stops the abort from being re-raised at the end of this catch, so
					// the finally block still runs and posts Canceled.
					Thread.ResetAbort();
					ErrorLog.Default.WriteError(exception, GetType().FullName + ".Execute()");
				}
				catch (Exception exception)
				{
					Status = ExecutionStatus.Error;
					ErrorLog.Default.WriteError(exception, GetType().FullName + ".Execute()");
					asyncOperation.Post(onErrorDelegate, exception);
				}
				finally
				{
					// COM exceptions set Status to Error and are reported through CommandError.
					switch (Status)
					{
						case ExecutionStatus.Initialized:
							break;
						// Reached only when ExecuteCommand returned without throwing and no Cancel
						// arrived meanwhile. If Cancel ran during the work, the Canceled branch
						// fires instead of this one.
						case ExecutionStatus.Executing:
							Status = ExecutionStatus.Completed;
							try
							{
								// Post can throw InvalidOperationException, for example once the
								// operation has been marked completed. The error is logged so it
								// does not escape Execute.
								asyncOperation.Post(onCompletedDelegate, null);
							}
							catch (InvalidOperationException ex)
							{
								var type = GetType();
								ErrorLog.Default.WriteError(ex, type.FullName + ".Execute()");
							}
							break;
						case ExecutionStatus.Completed:
							break;
						case ExecutionStatus.Canceled:
							try
							{
								asyncOperation.Post(onCanceledDelegate, null);
							}
							catch (InvalidOperationException ex)
							{
								var type = GetType();
								ErrorLog.Default.WriteError(ex, type.FullName + ".Cancel()");
							}
							break;
						case ExecutionStatus.Error:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Not locked, so it can run while Execute holds the lock. The change shows up through
		/// IsCanceled and in the finally block.
		/// </summary>
		public void Cancel()
		{
			Status = ExecutionStatus.Canceled;
		}

		/// <summary>
		/// The empty handlers let each event be raised without a null check.
		/// </summary>
		public event EventHandler Completed = delegate { };
		public event EventHandler Canceled = delegate { };
		public event EventHandler Begin = delegate { };
		public event EventHandler<ExceptionEventArgs> CommandError = delegate { };

		#endregion

		private void OnCanceled(object state)
		{
			Canceled(this, EventArgs.Empty);
		}

		private void OnCompleted(object state)
		{
			Completed(this, EventArgs.Empty);
		}

		protected void OnError(object exception)
		{
			CommandError(this, new ExceptionEventArgs((Exception)exception));
		}

		private void OnBegin(object state)
		{
			Begin(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
		}

		protected abstract void ExecuteCommand();
	}

	public class ExceptionEventArgs : EventArgs
	{
		public Exception Exception { get; set; }

		public ExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}
	}
}
