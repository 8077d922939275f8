namespace Solbenex.Components.Common
{
	/// <summary>
	/// Audio codec of a media stream. Spellings used by callers of other versions are aliases of
	/// the same value.
	/// </summary>
	public enum AudioEncoding
	{
		None = 0,
		NoEncoding = None,

		Unknown = 1,

		Aac = 2,
		AAC = Aac,
		M4A = Aac,

		Alac = 3,
		Apple = Alac,

		Amrnb = 4,
		Amr = Amrnb,
		AMR = Amrnb,

		Amrwb = 5,

		DV = 6,

		Mp3 = 7,
		MP3 = Mp3,
		MpegAudio = Mp3,
		MPEG_L3 = Mp3,

		MPEG_L2 = 8,

		Pcm = 9,
		LPCM = Pcm,

		Vorbis = 10,
		OggVorbis = Vorbis,

		Wma1 = 11,
		WindowsMediaAudio1 = Wma1,

		Wma2 = 12,
		WindowsMediaAudio2 = Wma2,
		WMA = Wma2,

		DTS = 13,

		AC3 = 14,

		FLAC = 15,

		ADPCM = 16,
	}
}
