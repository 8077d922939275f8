using System.Security.Cryptography;

namespace Solbenex.Components.Crypto
{
	/// <summary>
	/// The key and IV of the device adapter files the vendor ships encrypted. They are not part of
	/// this source, so asking for them fails and encrypted adapter files are skipped (plain XML
	/// adapter files load as usual).
	/// </summary>
	public static class EncryptorKeys
	{
		public static byte[] RijndaelKey
		{
			get { throw new CryptographicException("The adapter file key is not part of this build."); }
		}

		public static byte[] RijndaelIv
		{
			get { throw new CryptographicException("The adapter file IV is not part of this build."); }
		}
	}
}
