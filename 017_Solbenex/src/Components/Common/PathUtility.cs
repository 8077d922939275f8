namespace Solbenex.Components.Common
{
	/// <summary>
	/// File name and extension helpers shared by the library, repository and transcoder.
	/// </summary>
	public static class PathUtility
	{
		/// <summary>
		/// The extension, with its dot, that a file of this format and media type takes. Containers
		/// that hold audio or video under different extensions (ASF, MP4, Matroska) are told apart
		/// by the media type. A format without an extension of its own gives an empty string.
		/// </summary>
		public static string GetFileExtension(MediaType mediaType, FileFormat fileFormat)
		{
			bool audio = mediaType == MediaType.Audio;

			switch (fileFormat)
			{
				case FileFormat.Asf: return audio ? ".wma" : ".wmv";
				case FileFormat.Avi: return ".avi";
				case FileFormat.Divx: return ".divx";
				case FileFormat.Flv: return ".flv";
				case FileFormat.Mkv: return audio ? ".mka" : ".mkv";
				case FileFormat.Mp4: return audio ? ".m4a" : ".mp4";
				case FileFormat.M4V: return ".m4v";
				case FileFormat.M4A: return ".m4a";
				case FileFormat.Mpg: return ".mpg";
				case FileFormat.Ogg: return ".ogg";
				case FileFormat.OGM: return ".ogm";
				case FileFormat.Psp: return ".mp4";
				case FileFormat.ThreeG2: return ".3g2";
				case FileFormat.ThreeGp: return ".3gp";
				case FileFormat.Wav: return ".wav";
				case FileFormat.Mp3: return ".mp3";
				case FileFormat.SVI: return ".svi";
				case FileFormat.Jpeg: return ".jpg";
				case FileFormat.Gif: return ".gif";
				case FileFormat.Png: return ".png";
				case FileFormat.Bmp: return ".bmp";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// True for a file whose name marks it as copy-protected store content: ".m4p", the
		/// extension iTunes gives to protected AAC purchases (case ignored).
		/// </summary>
		public static bool IsProtected(string fileName)
		{
			return !string.IsNullOrEmpty(fileName)
				&& string.Equals(System.IO.Path.GetExtension(fileName), ".m4p", System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
