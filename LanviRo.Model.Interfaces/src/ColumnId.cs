/*
 * Bit flags naming media-list columns, one bit each from bit 0 to bit 20, so any set of columns
 * fits in one long and composite masks can be built from them.
 */
using System;

namespace LanviRo.Model.Interfaces
{
	[Flags]
	public enum ColumnId : long
	{
		Name				= 1L<<0,
		Artist				= 1L<<1,
		Album				= 1L<<2,
		Genre				= 1L<<3,
		AlbumArtist			= 1L<<4,
		Size				= 1L<<5,
		CreationDate		= 1L<<6,
		TrackNumber     	= 1L<<7,
		UserOrdering		= 1L<<8,
		Composer			= 1L<<9,
		DateAdded			= 1L<<10,
		DiscNumber			= 1L<<11,
		FileFormat			= 1L<<12,
		LastPlayedDate		= 1L<<13,
		PlayCount			= 1L<<14,
		SkipCount			= 1L<<15,
		Rating				= 1L<<16,
		Year				= 1L<<17,
		Duration			= 1L<<18,
		BPM					= 1L<<19,
		Indicator			= 1L<<20,

		/// <summary>
		/// Same value as Indicator, the highest single bit; AllColumns sets bits 0 through 20
		/// (2097151) and PlaylistColumns bits 0 through 19, leaving out Indicator.
		/// </summary>
		MaxColumnId			= 1L<<20,
		AllColumns			= (1L<<21)-1,
		PlaylistColumns		= (1L<<20)-1,

		//These are the lists to consider in terms of mananage a user persisted state.
		MusicColumns = AllColumns - (UserOrdering),
		/// <summary>
		/// Subtracting works as clearing bits only because every subtracted bit is set in
		/// AllColumns and each appears once in the OR.
		/// </summary>
		VideoColumns = AllColumns - (AlbumArtist | TrackNumber | UserOrdering | Composer | Album | Year | DiscNumber | BPM),
		PicturesColumns = AllColumns - (TrackNumber | UserOrdering | Composer | Genre | AlbumArtist | Artist | Album | Year | DiscNumber | LastPlayedDate | PlayCount | SkipCount | Duration | BPM),
	}
}
