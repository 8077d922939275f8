namespace Solbenex.Components.Common
{
	/// <summary>
	/// Audio channel layout; each value is its channel count.
	/// </summary>
	public enum Channels
	{
		Unknown = 0,
		UnspecifiedChannels = Unknown,

		Mono = 1,

		Stereo = 2,
		Two = Stereo,

		Surround_5_1 = 6,
	}
}
