using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Thrown to abort a long operation that the user or the program has canceled.
	/// </summary>
	public class CancelException : Exception
	{
	}
}
