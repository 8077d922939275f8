namespace Solbenex.Components.Common
{
	/// <summary>
	/// Encoding of a still image. Spellings used by callers of other versions are aliases of the
	/// same value.
	/// </summary>
	public enum ImageEncoding
	{
		None = 0,
		NoEncoding = None,

		Unknown = 1,

		Bmp = 2,

		Gif = 3,

		Jpg = 4,
		Jpeg = Jpg,
		JpegBaseline = Jpg,

		JpegProgressive = 5,

		Png = 6,
	}
}
