namespace Solbenex.Components.Common
{
	/// <summary>
	/// Whether a media record is a podcast episode or a regular item; stored as a number in the
	/// device database.
	/// </summary>
	public enum MediaKind
	{
		Regular = 0,

		Podcast = 1,
	}
}
