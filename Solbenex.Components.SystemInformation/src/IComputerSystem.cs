/*
 * Top-level machine description; the Windows implementation reads WMI, querying again on every
 * access except Name.
 */
using System.Collections.Generic;

namespace Solbenex.Components.SystemInformation
{
	public interface IComputerSystem
	{
		string Name { get; }
		IOperatingSystem OperatingSytem { get; }
		IList<IProcessor> Processors { get; }
		IList<IVideoController> VideoControllers { get; }
	}
}
