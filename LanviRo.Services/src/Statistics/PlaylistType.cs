/*
 * Gives playlist kinds integer values, with User as 0 and Purchase as 1.
 */
using System;

namespace LanviRo.Services.Statistics
{
	[Flags]
	public enum PlaylistType
	{
		User = 0,
		Purchase = 1,
	}
}
