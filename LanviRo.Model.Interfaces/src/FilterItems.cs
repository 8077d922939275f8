using System;

namespace LanviRo.Model.Interfaces
{
	/// <summary>
	/// None is a set bit of its own here, not zero, so a test for it must check that bit.
	/// </summary>
	[Flags]
	public enum FilterItems
	{
		None = 1 << 0,
		Name = 1 << 1,
		Artist = 1 << 2, 
		Album = 1 << 3,
		Genre = 1 << 4,

		/// <summary>
		/// The library screens' names: every field at once, and the track's own text (its name).
		/// </summary>
		All = Name | Artist | Album | Genre,
		AllCategories = All,
		AllTracks = Name,
	}
}
