using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Solbenex.Components.Crypto
{
	/// <summary>
	/// Encryption and hashing of the program's own data. Strings kept in the user's settings
	/// (tokens, names) are protected for the current Windows user through the system's data
	/// protection, so no key is kept by the program.
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// Protects the text for the current user; the result is Base64 text.
		/// </summary>
		public static string EncryptString(string plainText)
		{
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser));
		}

		/// <summary>
		/// Gives back the text protected by <see cref="EncryptString"/> for the same user.
		/// </summary>
		public static string DecryptString(string cipherText)
		{
			byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), null, DataProtectionScope.CurrentUser);
			return Encoding.UTF8.GetString(plain);
		}

		/// <summary>
		/// Gets a stream reading the plain bytes of an AES (Rijndael) encrypted stream.
		/// </summary>
		public static Stream GetPlainStream(Stream cipherStream, byte[] key, byte[] iv)
		{
			RijndaelManaged algorithm = new RijndaelManaged();
			return new CryptoStream(cipherStream, algorithm.CreateDecryptor(key, iv), CryptoStreamMode.Read);
		}

		/// <summary>
		/// Gets the MD5 hash of the rest of the stream as 32 lower-case hex digits; equal contents
		/// give equal codes.
		/// </summary>
		public static string ContentHashCode(Stream stream)
		{
			using (MD5 md5 = MD5.Create())
			{
				return ToHex(md5.ComputeHash(stream));
			}
		}

		/// <summary>
		/// Gets the MD5 hash of a file as 32 lower-case hex digits.
		/// </summary>
		public static string GetMD5Checksum(string filePath)
		{
			using (Stream stream = File.OpenRead(filePath))
			{
				return ContentHashCode(stream);
			}
		}

		private static string ToHex(byte[] bytes)
		{
			StringBuilder hex = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes)
			{
				hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
			}
			return hex.ToString();
		}
	}
}
