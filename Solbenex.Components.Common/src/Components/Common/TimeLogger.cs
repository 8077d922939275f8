using System;
using System.Diagnostics;
using System.Globalization;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Used as <c>using (new TimeLogger("operation")) { ... }</c>: on Dispose the time elapsed
	/// since construction is written to the error log under the given text, as a trace entry
	/// unless another entry type is given.
	/// </summary>
	public sealed class TimeLogger : IDisposable
	{
		private readonly string operation;
		private readonly ErrorType type;
		private readonly Stopwatch stopwatch;

		public TimeLogger(string operation)
			: this(operation, ErrorType.Trace)
		{
		}

		public TimeLogger(string operation, ErrorType type)
		{
			this.operation = operation;
			this.type = type;
			this.stopwatch = Stopwatch.StartNew();
		}

		public void Dispose()
		{
			if (stopwatch.IsRunning)
			{
				stopwatch.Stop();
				string message = string.Format(CultureInfo.InvariantCulture, "{0} took {1} ms", operation, stopwatch.ElapsedMilliseconds);
				if (type == ErrorType.Trace)
				{
					ErrorLog.Default.Trace(message);
				}
				else
				{
					ErrorLog.Default.Write(type, message);
				}
			}
		}
	}
}
