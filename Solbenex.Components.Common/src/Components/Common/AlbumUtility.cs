using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Album identity and the placeholder names players write for missing tags.
	/// </summary>
	public static class AlbumUtility
	{
		private static readonly string[] unknownValues = { "<unknown>", "unknown", "unknown artist", "unknown album" };

		/// <summary>
		/// The placeholder stored for a missing album name or artist.
		/// </summary>
		private const string UnknownValue = "<unknown>";

		/// <summary>
		/// True for a missing tag: null, blank, or a placeholder such as "&lt;unknown&gt;" or
		/// "Unknown Artist" (case ignored).
		/// </summary>
		public static bool IsUnknownValue(string value)
		{
			if (value == null || value.Trim().Length == 0)
				return true;

			string trimmed = value.Trim();
			foreach (string unknown in unknownValues)
			{
				if (string.Equals(trimmed, unknown, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The album key: the MD5 of artist and album name, trimmed and lower-cased, as 32 lower-case
		/// hex digits. The same album by the same artist always gets the same id, whatever the case
		/// of its tags.
		/// </summary>
		public static string ComputeAlbumId(string albumArtist, string albumName)
		{
			string key = Normalize(albumArtist) + "\n" + Normalize(albumName);
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
				var id = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					id.Append(b.ToString("x2", CultureInfo.InvariantCulture));
				}
				return id.ToString();
			}
		}

		/// <summary>
		/// The album name as albums are stored: a missing name becomes "&lt;unknown&gt;".
		/// </summary>
		public static string GetAlbumName(string albumName)
		{
			return IsUnknownValue(albumName) ? UnknownValue : albumName;
		}

		/// <summary>
		/// The album artist as albums are stored: a missing artist becomes "&lt;unknown&gt;".
		/// </summary>
		public static string GetAlbumArtist(string albumArtist)
		{
			return IsUnknownValue(albumArtist) ? UnknownValue : albumArtist;
		}

		/// <summary>
		/// True for a file name that, without its extension, is 32 hexadecimal digits (an MD5 hash
		/// as ComputeAlbumId gives).
		/// </summary>
		public static bool HasMD5Format(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;

			string name = System.IO.Path.GetFileNameWithoutExtension(fileName);
			if (name.Length != 32)
				return false;
			foreach (char c in name)
			{
				if (!Uri.IsHexDigit(c))
					return false;
			}
			return true;
		}

		private static string Normalize(string value)
		{
			return value == null ? string.Empty : value.Trim().ToLowerInvariant();
		}
	}
}
