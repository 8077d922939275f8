/*
 * Joins Email, Password and UserName with NUL characters and encrypts the result through
 * DataProtection. The key is built by Base64-encoding a fixed byte array. Deserialize reverses
 * these steps.
 */
using System;
using System.Text;
using Solbenex.Components.Common;
using Solbenex.Components.Crypto;

namespace LanviRo.Infrastructure
{
	public class UserInformation
	{
		private static readonly byte[] _obs = Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER");

		public static UserInformation Deserialize(string cipherText)
		{
			// Empty or null input returns null without logging anything.
			if (string.IsNullOrEmpty(cipherText))
				return null;
			UserInformation ui;
			try
			{
				var key = Convert.ToBase64String(_obs);
				string information = DataProtection.Decrypt(cipherText, key);
				string[] info = information.Split(new[] { '\0' });
				// A field containing a NUL character, or any other layout, gives other than three
				// parts. That case is logged and yields null, the same as a decryption failure.
				if (info.Length != 3)
					throw new ArgumentException("cipherText");
				ui = new UserInformation
						{
							Email = info[0],
							Password = info[1],
							UserName = info[2]
						};
			}
			catch (Exception ex)
			{
				ErrorLog.Default.WriteError(ex, "Loading ui");
				ui = null;
			}
			return ui;
		}

		public static string Serialize(UserInformation ui)
		{
			var key = Convert.ToBase64String(_obs);
			string information = String.Format("{0}{1}{2}{3}{4}", ui.Email, '\0', ui.Password, '\0', ui.UserName);
			return DataProtection.Encrypt(information, key);
		}

		public string Email { get; set; }
		public string Password { get; set; }
		public string UserName { get; set; }
	}
}
