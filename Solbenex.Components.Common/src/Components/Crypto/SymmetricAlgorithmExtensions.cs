using System;
using System.IO;
using System.Security.Cryptography;

namespace Solbenex.Components.Crypto
{
	/// <summary>
	/// Encrypted records of the program's own data. Each record gets a fresh key and IV; they
	/// are written in front of the cipher text, protected for the current user through the
	/// system's data protection, so only that user can read the record back.
	/// </summary>
	public static class SymmetricAlgorithmExtensions
	{
		/// <summary>
		/// Writes a new protected key and IV to the stream and returns the stream that encrypts
		/// into it; call FlushFinalBlock when done.
		/// </summary>
		public static CryptoStream OpenWrite(this SymmetricAlgorithm algorithm, Stream sink)
		{
			algorithm.GenerateKey();
			algorithm.GenerateIV();
			byte[] secret = new byte[algorithm.Key.Length + algorithm.IV.Length];
			Buffer.BlockCopy(algorithm.Key, 0, secret, 0, algorithm.Key.Length);
			Buffer.BlockCopy(algorithm.IV, 0, secret, algorithm.Key.Length, algorithm.IV.Length);
			byte[] protectedSecret = ProtectedData.Protect(secret, null, DataProtectionScope.CurrentUser);

			BinaryWriter writer = new BinaryWriter(sink);
			writer.Write(protectedSecret.Length);
			writer.Write(protectedSecret);
			writer.Flush();

			return new CryptoStream(sink, algorithm.CreateEncryptor(), CryptoStreamMode.Write);
		}

		/// <summary>
		/// Reads the protected key and IV written by <see cref="OpenWrite"/> and returns the
		/// stream that decrypts the rest.
		/// </summary>
		public static CryptoStream OpenRead(this SymmetricAlgorithm algorithm, Stream source)
		{
			BinaryReader reader = new BinaryReader(source);
			int length = reader.ReadInt32();
			byte[] secret = ProtectedData.Unprotect(reader.ReadBytes(length), null, DataProtectionScope.CurrentUser);

			int keyLength = secret.Length - algorithm.BlockSize / 8;
			byte[] key = new byte[keyLength];
			byte[] iv = new byte[algorithm.BlockSize / 8];
			Buffer.BlockCopy(secret, 0, key, 0, keyLength);
			Buffer.BlockCopy(secret, keyLength, iv, 0, iv.Length);

			return new CryptoStream(source, algorithm.CreateDecryptor(key, iv), CryptoStreamMode.Read);
		}
	}
}
