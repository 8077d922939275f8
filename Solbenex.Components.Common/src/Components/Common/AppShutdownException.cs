using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Represents exception that is used to unwind the stack during the application shutdown process.
	/// </summary>
	public class AppShutdownException : Exception
	{
	}
}
