namespace Solbenex.Components.Common
{
	/// <summary>
	/// Container format of a media file. Spellings used by callers of other versions are aliases
	/// of the same value.
	/// </summary>
	public enum FileFormat
	{
		None = 0,
		Unknown = None,
		UnspecifiedFileFormat = None,

		OCTETSTREAM = 1,
		binary = OCTETSTREAM,

		Asf = 2,
		ASF = Asf,
		ASFFileFormat = Asf,
		WindowsMediaVideo = Asf,
		WMV = Asf,
		WMA = Asf,

		Avi = 3,
		AVI = Avi,
		AVIVideo = Avi,

		Divx = 4,

		Flv = 5,
		SwfFileFormat = Flv,

		Mkv = 6,
		MKV = Mkv,
		MKVFileFormat = Mkv,

		Mp4 = 7,
		MP4 = Mp4,
		MPEG4 = Mp4,
		MpegFileFormat = Mp4,
		QuickTimeVideo = Mp4,

		M4V = 8,
		M4VVideo = M4V,

		M4A = 9,

		Mpg = 10,
		MPG = Mpg,
		Mpeg = Mpg,
		Mp3 = Mpg,
		MP3 = Mpg,

		Ogg = 11,
		OGG = Ogg,
		OggVorbis = Ogg,

		OGM = 12,

		Psp = 13,
		PsRecordingFileFormat = Psp,

		ThreeG2 = 14,
		_3g2 = ThreeG2,

		ThreeGp = 15,
		_3gp = ThreeGp,
		_3GPP = ThreeGp,
		MobileVideo = ThreeGp,

		Wav = 16,
		WAV = Wav,

		SVI = 18,

		Jpeg = 19,
		JPEG = Jpeg,
		JPG = Jpeg,
		JPEG2000JFIF = Jpeg,

		Gif = 20,
		GIF = Gif,

		Png = 21,
		PNG = Png,

		Bmp = 22,
		BMP = Bmp,
	}
}
