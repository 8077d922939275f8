/*
 * Name and version pair shared by the installed-software descriptions here.
 */
using System;

namespace Solbenex.Components.SystemInformation
{
	public interface ISoftware
	{
		string Name { get; }
		string Version { get; }
	}
}
