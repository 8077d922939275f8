using System;
using System.Security.Cryptography;
using System.Text;

namespace Solbenex.Components.Crypto
{
	/// <summary>
	/// Protects text for the current user through the system's data protection; the caller's
	/// key (Base64) is mixed in as additional entropy, so the same key is needed to read it back.
	/// </summary>
	public static class DataProtection
	{
		public static string Encrypt(string plainText, string key)
		{
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			byte[] cipher = ProtectedData.Protect(plain, Convert.FromBase64String(key), DataProtectionScope.CurrentUser);
			return Convert.ToBase64String(cipher);
		}

		public static string Decrypt(string cipherText, string key)
		{
			byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), Convert.FromBase64String(key), DataProtectionScope.CurrentUser);
			return Encoding.UTF8.GetString(plain);
		}
	}
}
