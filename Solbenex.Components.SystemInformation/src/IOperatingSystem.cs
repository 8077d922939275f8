/*
 * Operating system name and version, installed .NET Framework versions, and iTunes library data.
 */
using System;
using System.Collections.Generic;

namespace Solbenex.Components.SystemInformation
{
	public interface IOperatingSystem
	{
		string Name { get; }
		string Version { get; }
		IList<ISoftware> DotNetFrameworks { get; }
		IiTunes iTunes { get; }
	}
}
