using System;
using System.Collections.Generic;
using System.Threading;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Runs the jobs pushed to it one after another, in order, on its own background thread. A job
	/// that throws is logged and the next job runs. Dispose lets the job in progress finish and
	/// drops the jobs still waiting.
	/// </summary>
	public sealed class JobQueue : IDisposable
	{
		private readonly Queue<MethodDelegate> jobs = new Queue<MethodDelegate>();
		private readonly object jobsLock = new object();
		private readonly Thread thread;
		private bool disposed;

		public JobQueue(string name)
		{
			thread = new Thread(Run) { Name = name, IsBackground = true };
			thread.Start();
		}

		public void PushJob(MethodDelegate job)
		{
			lock (jobsLock)
			{
				if (disposed)
				{
					return;
				}
				jobs.Enqueue(job);
				Monitor.Pulse(jobsLock);
			}
		}

		public void Dispose()
		{
			lock (jobsLock)
			{
				disposed = true;
				jobs.Clear();
				Monitor.Pulse(jobsLock);
			}
		}

		private void Run()
		{
			while (true)
			{
				MethodDelegate job;
				lock (jobsLock)
				{
					while (jobs.Count == 0 && !disposed)
					{
						Monitor.Wait(jobsLock);
					}
					if (disposed)
					{
						return;
					}
					job = jobs.Dequeue();
				}

				try
				{
					job();
				}
				catch (Exception e)
				{
					ErrorLog.Default.WriteError(e, "Job of queue " + thread.Name + " failed");
				}
			}
		}
	}
}
