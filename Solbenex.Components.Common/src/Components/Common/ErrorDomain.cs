using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Areas whose trace entries can be switched on one by one; the set in use is kept as a number
	/// in the user preferences. Undefined traces are governed by tracing alone.
	/// </summary>
	[Flags]
	public enum ErrorDomain
	{
		Undefined = 0,
		Database = 1,
		Sync = 2,
		DntpCollect = 4,
	}
}
