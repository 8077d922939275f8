namespace Solbenex.Components.Common
{
	/// <summary>
	/// Video codec of a media stream. Spellings used by callers of other versions are aliases of
	/// the same value.
	/// </summary>
	public enum VideoEncoding
	{
		None = 0,
		NoEncoding = None,

		Unknown = 1,

		DV = 2,

		H263 = 3,

		H263spark = 4,

		H264 = 5,

		/// <summary>
		/// MPEG-4 part 2 simple profile.
		/// </summary>
		Mp4s = 6,
		Mp4 = Mp4s,
		MPEG4 = Mp4s,
		Mpeg4Part2 = Mp4s,
		Mpeg4Video = Mp4s,
		_3GPP = Mp4s,

		Mpg1 = 7,
		MPEG1 = Mpg1,

		Mpg2 = 8,
		MPEG2 = Mpg2,

		Theora = 9,

		Vc1 = 10,

		Vp6 = 11,

		Wmv7 = 12,
		Wmv1 = Wmv7,
		WMV = Wmv7,

		Wmv8 = 13,
		Wmv2 = Wmv8,

		Wmv9 = 14,
		Wmv3 = Wmv9,

		Xvid = 15,
		XVid = Xvid,
		XVID = Xvid,

		DIVX = 16,

		MJPEG = 17,

		RV30 = 18,

		RV40 = 19,

		MP43 = 20,

		Picture_JPG = 21,

		Picture_PNG = 22,
	}
}
