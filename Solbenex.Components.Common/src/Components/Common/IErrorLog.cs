namespace Solbenex.Components.Common
{
	using System;

	/// <summary>
	/// The error log as handed out by the kernel (see <see cref="CommonModule"/>).
	/// </summary>
	public interface IErrorLog
	{
		void Write(ErrorType type, string message);
		void WriteMessage(string message);
		void Trace(string message);
		void Trace(string message, ErrorDomain domain);
		void Trace(Exception e, string message);
		void WriteWarning(string message);
		void WriteWarning(Exception e, string message);
		void WriteError(string message);
		void WriteError(Exception e, string message);
		void WriteFatalError(string message);
		void WriteFatalError(Exception e, string message);
		bool EnableTracing { get; set; }
		void SendCrashLog();
		void ToggleDomain(ErrorDomain domain);
	}
}
