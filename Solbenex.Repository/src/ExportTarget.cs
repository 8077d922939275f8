/*
 * Lists the targets a library export can be written to.
 */
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
	public enum ExportTarget
	{
		None,
		ITunes,
		WMP,
		M3U,
		NoExport
	}
}
