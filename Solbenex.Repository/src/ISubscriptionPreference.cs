/*
 * Declares the podcast retention choices and the per-subscription preference that holds one of
 * them, with an enabled flag and a dirty flag.
 */
namespace Solbenex.Repository
{
	/// <summary>
	/// Each member carries an EnumDescription string. Fixed values 0 through 6 keep each member's
	/// number unchanged if members are reordered.
	/// </summary>
	public enum UpdateStrategy
	{
		// a.k.a. Leave (one)
		[Solbenex.Components.Common.EnumDescription("UpdateStrategyKeepOnlyLatest")]
		KeepLatestEpisode = 0,
		
		// a.k.a. Leave (three)
		[Solbenex.Components.Common.EnumDescription("UpdateStrategyKeepOnly3")]
		Keep3LatestEpisodes = 1,
		
		// a.k.a. Leave (seven)
		[Solbenex.Components.Common.EnumDescription("UpdateStrategyKeepOnly7")]
		Keep7LatestEpisodes = 2,
		
		// a.k.a. Keep (this-weeks)
		[Solbenex.Components.Common.EnumDescription("UpdateStrategyKeepLastWeek")]
		KeepEpisodesLessThan7DaysOld = 3,
		
		// a.k.a. Keep (this-months)
		[Solbenex.Components.Common.EnumDescription("UpdateStrategyKeepLastMonth")]
		KeepEpisodesLessThan4WeeksOld = 4,
		
		// a.k.a. Keep (unplayed)
		[Solbenex.Components.Common.EnumDescription("UpdateStrategyKeepUnplayed")]
		KeepEpisodesIHaventPlayed = 5,
		
		// a.k.a. Keep (everything!)
		[Solbenex.Components.Common.EnumDescription("UpdateStrategyKeepAll")]
		KeepAll = 6,
	}

	/// <summary>
	/// Every property is settable, so the dirty flag is set and cleared by callers, not derived.
	/// </summary>
	public interface ISubscriptionPreference
	{
		bool Enabled { get; set; }

		/// <summary>
		/// Holds one UpdateStrategy member, for example Keep3LatestEpisodes, whose value is 1.
		/// </summary>
		UpdateStrategy UpdateStrategy { get; set; }
		/// <summary>
		/// A settable flag for callers to mark or clear whether the preference has changed.
		/// </summary>
		bool IsDirty { get; set; }
	}
}
