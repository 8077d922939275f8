/*
 * Adapts the shared ErrorLog.Default instance to the IErrorLog interface: each member passes its
 * arguments unchanged to the same-named member of ErrorLog.Default. The class holds no state of
 * its own, so every instance writes to, and configures, one shared log.
 */
namespace Solbenex.Components.Common
{
	using System;
	using System.Diagnostics;

	/// <summary>
	/// A simple error log for Ninject library
	/// </summary>
	public class ErrorLogNinject : IErrorLog
	{
		public void Write(ErrorType type, string message)
		{
			ErrorLog.Default.Write(type, message);
		}
		public void WriteMessage(string message)
		{
			ErrorLog.Default.WriteMessage(message);
		}
		public void Trace(string message)
		{
			ErrorLog.Default.Trace(message);
		}
		public void Trace(string message, ErrorDomain domain)
		{
			ErrorLog.Default.Trace(message, domain);
		}
		public void Trace(Exception e, string message)
		{
			ErrorLog.Default.Trace(e, message);
		}
		public void WriteWarning(string message)
		{
			ErrorLog.Default.WriteWarning(message);
		}
		public void WriteWarning(Exception e, string message)
		{
			ErrorLog.Default.WriteWarning(e, message);
		}
		public void WriteError(string message)
		{
			ErrorLog.Default.WriteError(message);
		}
		public void WriteError(Exception e, string message)
		{
			ErrorLog.Default.WriteError(e, message);
		}
		public void WriteFatalError(string message)
		{
			ErrorLog.Default.WriteFatalError(message);
		}
		public void WriteFatalError(Exception e, string message)
		{
			ErrorLog.Default.WriteFatalError(e, message);
		}
		/// <summary>
		/// The flag lives on ErrorLog.Default, so setting it here turns tracing on or off for every
		/// caller of that shared log, not just for this instance.
		/// </summary>
		public bool EnableTracing
		{
			get
			{
				return ErrorLog.Default.EnableTracing;
			}
			set
			{
				ErrorLog.Default.EnableTracing = value;
			}
		}
		public void SendCrashLog()
		{
			ErrorLog.Default.SendCrashLog();
		}
		public void ToggleDomain(ErrorDomain domain)
		{
			ErrorLog.Default.ToggleDomain(domain);
		}
	}
}
