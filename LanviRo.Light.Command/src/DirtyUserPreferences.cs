using System;

namespace LanviRo.Light.Command
{
	/// <summary>
	/// Bits of PreferencesSavedEventArgs.DirtyItems, as the user preferences model sets them when
	/// the matching preference changes.
	/// </summary>
	[Flags]
	public enum DirtyUserPreferences : long
	{
		RefreshITunesPlaylists = 1L << 2,
		RefreshWmpPlaylists = 1L << 3,
	}
}
