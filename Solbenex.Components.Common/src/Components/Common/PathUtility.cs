namespace Solbenex.Components.Common
{
	/// <summary>
	/// File name and extension helpers shared by the library, repository and transcoder.
	/// </summary>
	public static class PathUtility
	{
		/// <summary>
		/// The extension, with its dot, that a file of this format and media type takes. Containers
		/// that hold audio or video under different extensions (ASF, MP4, Matroska, MPEG) are told apart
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
				case FileFormat.Mpg: return audio ? ".mp3" : ".mpg";
				case FileFormat.Ogg: return ".ogg";
				case FileFormat.OGM: return ".ogm";
				case FileFormat.Psp: return ".mp4";
				case FileFormat.ThreeG2: return ".3g2";
				case FileFormat.ThreeGp: return ".3gp";
				case FileFormat.Wav: return ".wav";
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

		/// <summary>
		/// The media type a file extension (with its dot, case ignored) stands for; MediaType.None
		/// for any other extension.
		/// </summary>
		public static MediaType GetMediaType(string extension)
		{
			return MetadataUtil.MediaTypeFromFile(extension);
		}

		/// <summary>
		/// The media type of a media id made of a file path, then a dot and the file's creation
		/// ticks (a device file's id): the type the path's extension stands for; MediaType.None for
		/// a null id or one without a known extension.
		/// </summary>
		public static MediaType GetMediaTypeFromMediaId(string mediaId)
		{
			if (string.IsNullOrEmpty(mediaId))
			{
				return MediaType.None;
			}

			string path = mediaId;
			int dot = path.LastIndexOf('.');
			long ticks;
			if (dot >= 0 && long.TryParse(path.Substring(dot + 1), out ticks))
			{
				path = path.Substring(0, dot);
			}
			return MetadataUtil.MediaTypeFromFile(path);
		}

		/// <summary>
		/// The file format a file extension (with its dot, case ignored) stands for;
		/// FileFormat.None for any other extension.
		/// </summary>
		public static FileFormat GetFileFormat(string extension)
		{
			switch ((extension ?? string.Empty).ToLowerInvariant())
			{
				case ".asf": case ".wma": case ".wmv": return FileFormat.Asf;
				case ".avi": return FileFormat.Avi;
				case ".divx": return FileFormat.Divx;
				case ".flv": return FileFormat.Flv;
				case ".mkv": case ".mka": return FileFormat.Mkv;
				case ".mp4": return FileFormat.Mp4;
				case ".m4v": return FileFormat.M4V;
				case ".m4a": return FileFormat.M4A;
				case ".mpg": case ".mpeg": return FileFormat.Mpg;
				case ".ogg": return FileFormat.Ogg;
				case ".ogm": return FileFormat.OGM;
				case ".3g2": return FileFormat.ThreeG2;
				case ".3gp": return FileFormat.ThreeGp;
				case ".wav": return FileFormat.Wav;
				case ".mp3": return FileFormat.Mp3;
				case ".svi": return FileFormat.SVI;
				case ".jpg": case ".jpeg": return FileFormat.Jpeg;
				case ".gif": return FileFormat.Gif;
				case ".png": return FileFormat.Png;
				case ".bmp": return FileFormat.Bmp;
				default: return FileFormat.None;
			}
		}

		/// <summary>
		/// The name with every character that a file name cannot hold left out.
		/// </summary>
		public static string MakeValidFileName(string name)
		{
			return MakeValidFileName(name, string.Empty);
		}

		/// <summary>
		/// The name with every character that a file name cannot hold replaced, for example "a/b"
		/// with "_" gives "a_b".
		/// </summary>
		public static string MakeValidFileName(string name, string replacement)
		{
			return Replace(name, System.IO.Path.GetInvalidFileNameChars(), replacement);
		}

		/// <summary>
		/// The folder path with every character that a file name cannot hold replaced in each of
		/// its parts; the separators '/' and '\' stay.
		/// </summary>
		public static string MakeValidFolderPath(string path, string replacement)
		{
			System.Collections.Generic.List<char> invalid = new System.Collections.Generic.List<char>(System.IO.Path.GetInvalidFileNameChars());
			invalid.Remove('/');
			invalid.Remove('\\');
			return Replace(path, invalid.ToArray(), replacement);
		}

		/// <summary>
		/// True when every character of the text is 7-bit ASCII.
		/// </summary>
		public static bool IsAsciiString(string text)
		{
			foreach (char c in text)
			{
				if (c > 127)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The path itself when nothing is there, else the first free "name (n).ext" beside it.
		/// </summary>
		public static string GetUniqueFilename(string path)
		{
			return CommonFunctions.GetNextAvailableFileName(path);
		}

		/// <summary>
		/// The extension, with its dot, of the file a link or a path names: ".mp3" for
		/// "http://host/show/episode.mp3?id=1". Empty when it names no extension.
		/// </summary>
		public static string GetFileExtension(string uriOrPath)
		{
			if (string.IsNullOrEmpty(uriOrPath))
			{
				return string.Empty;
			}
			System.Uri uri;
			string path = System.Uri.TryCreate(uriOrPath, System.UriKind.Absolute, out uri) && !uri.IsFile
				? uri.AbsolutePath
				: uriOrPath;
			int dot = path.LastIndexOf('.');
			int separator = path.LastIndexOfAny(new[] {'/', '\\'});
			return dot > separator && dot < path.Length - 1 ? path.Substring(dot) : string.Empty;
		}

		/// <summary>
		/// The size in bytes of all the files in the folder and its subfolders.
		/// </summary>
		public static long DirSize(System.IO.DirectoryInfo directory)
		{
			long size = 0;
			foreach (System.IO.FileInfo file in directory.GetFiles())
			{
				size += file.Length;
			}
			foreach (System.IO.DirectoryInfo subDirectory in directory.GetDirectories())
			{
				size += DirSize(subDirectory);
			}
			return size;
		}

		private static string Replace(string text, char[] characters, string replacement)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
			foreach (char c in text)
			{
				if (System.Array.IndexOf(characters, c) >= 0)
				{
					builder.Append(replacement);
				}
				else
				{
					builder.Append(c);
				}
			}
			return builder.ToString();
		}
	}
}
