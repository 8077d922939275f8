namespace LanviRo.Model.Interfaces
{
	///
	/// These are Predefined Podcast episode filter options.	
	///
    public enum EpisodeFilterOption
    {
	    /// <summary>
	    /// Order counts if these values are persisted or compared by number; new options should be
	    /// added at the end.
	    /// </summary>
	    Latest, 
	    ThreeLatest, 
	    SevenLatest,
	    NotOlderThanSevenDays,
	    NotOlderThanThreeWeeks,
	    NotPlayed,
	    PlayedOnly,
	    NotDownloaded,
	    FavoritesOnly,
	    Latest5,
	    Latest10,
	    All,

	    /// <summary>
	    /// The sync screen's name for NotPlayed.
	    /// </summary>
	    UnplayedOnly = NotPlayed
    }
}
