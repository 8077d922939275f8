/*
 * Runs at most one cancelable command at a time on the thread pool and remembers only the latest
 * request as pending. A new request cancels the running command. When that command completes, is
 * canceled or fails, its handler starts the pending one. The sequencer's own event fires only when
 * nothing is left to run.
 */
using System;
using System.Threading;

namespace LanviRo.Infrastructure
{
	public class CommandSequencer
	{
		private readonly object threadLock = new object();
		private ICancelableCommand current;
		private ICancelableCommand pending;

		#region Events

		public event EventHandler Completed = delegate { };
		public event EventHandler Canceled = delegate { };
		public event EventHandler<ExceptionEventArgs> CommandError = delegate { };

		#endregion

		public void Cancel()
		{
			lock (threadLock)
			{
				if (current != null)
					current.Cancel();
				pending = null;
			}
		}

		public void Execute(ICancelableCommand command)
		{
			lock (threadLock)
			{
				if (current != null) // Running
				{
					current.Cancel();
					// Overwrites any earlier pending command, so of several rapid requests only
					// the newest runs after the current one stops.
					pending = command;
				}
				else // Start executing
					SetCurrent(command);
			}
		}

		private void SetCurrent(ICancelableCommand command)
		{
			UnregisterEvents();

			current = command;

			RegisterEvents();

			if (command != null)
				ThreadPool.QueueUserWorkItem(state => current.Execute());
		}

		private void RegisterEvents()
		{
			if (current != null)
			{
				current.Canceled += CurrentCommandCanceled;
				current.Completed += CurrentCommandCompleted;
				current.CommandError += CurrentCommandError;
			}
		}

		private void UnregisterEvents()
		{
			if (current != null)
			{
				current.Canceled -= CurrentCommandCanceled;
				current.Completed -= CurrentCommandCompleted;
				current.CommandError -= CurrentCommandError;
			}
		}

		private void CurrentCommandError(object sender, ExceptionEventArgs e)
		{
			if (!ExecuteNext()) // raise event if no more pending commands
				CommandError(sender, e);
		}

		private void CurrentCommandCompleted(object sender, EventArgs e)
		{
			if (!ExecuteNext()) // raise event if no more pending commands
				Completed(sender, e);
		}

		private void CurrentCommandCanceled(object sender, EventArgs e)
		{
			if (!ExecuteNext()) // raise event if no more pending commands
				Canceled(sender, e);
		}

		private bool ExecuteNext()
		{
			lock (threadLock)
			{
				SetCurrent(pending);
				pending = null;
				// Returns false when nothing was pending, which tells the calling handler to raise
				// the sequencer's event.
				return current != null;
			}
		}
	}
}
