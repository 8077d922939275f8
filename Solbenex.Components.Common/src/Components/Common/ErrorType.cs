namespace Solbenex.Components.Common
{
	/// <summary>
	/// Severity of an error log entry; it is written at the head of each entry.
	/// </summary>
	public enum ErrorType
	{
		Trace,
		Info,
		Warning,
		Error,
		Fatal,
	}
}
