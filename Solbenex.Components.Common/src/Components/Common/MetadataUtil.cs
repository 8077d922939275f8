using System;
using System.Collections.Generic;
using System.IO;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Media facts that can be told from a file name alone, without opening the file.
	/// </summary>
	public static class MetadataUtil
	{
		private static readonly Dictionary<string, MediaType> mediaTypeByExtension =
			new Dictionary<string, MediaType>(StringComparer.OrdinalIgnoreCase)
			{
				{ ".mp3", MediaType.Audio }, { ".m4a", MediaType.Audio }, { ".m4p", MediaType.Audio },
				{ ".m4b", MediaType.Audio }, { ".aac", MediaType.Audio }, { ".wma", MediaType.Audio },
				{ ".wav", MediaType.Audio }, { ".ogg", MediaType.Audio }, { ".oga", MediaType.Audio },
				{ ".flac", MediaType.Audio }, { ".aif", MediaType.Audio }, { ".aiff", MediaType.Audio },
				{ ".amr", MediaType.Audio }, { ".mka", MediaType.Audio },
				{ ".mp4", MediaType.Video }, { ".m4v", MediaType.Video }, { ".mov", MediaType.Video },
				{ ".wmv", MediaType.Video }, { ".asf", MediaType.Video }, { ".avi", MediaType.Video },
				{ ".divx", MediaType.Video }, { ".mpg", MediaType.Video }, { ".mpeg", MediaType.Video },
				{ ".mkv", MediaType.Video }, { ".flv", MediaType.Video }, { ".3gp", MediaType.Video },
				{ ".3g2", MediaType.Video }, { ".ogm", MediaType.Video }, { ".dvr-ms", MediaType.Video },
				{ ".jpg", MediaType.Photo }, { ".jpeg", MediaType.Photo }, { ".png", MediaType.Photo },
				{ ".gif", MediaType.Photo }, { ".bmp", MediaType.Photo }, { ".tif", MediaType.Photo },
				{ ".tiff", MediaType.Photo },
			};

		/// <summary>
		/// The media type a file's extension stands for, case ignored; MediaType.None for anything
		/// that is not a media file (a library database, a text file, no extension).
		/// </summary>
		public static MediaType MediaTypeFromFile(string path)
		{
			if (string.IsNullOrEmpty(path))
				return MediaType.None;

			MediaType mediaType;
			return mediaTypeByExtension.TryGetValue(Path.GetExtension(path), out mediaType) ? mediaType : MediaType.None;
		}
	}
}
