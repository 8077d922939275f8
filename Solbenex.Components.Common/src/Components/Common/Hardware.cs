using System;
using System.Globalization;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Identifiers of this machine and of the volumes of connected devices. A device serial
	/// number may carry the id of the volume it was seen on, after <see cref="VolumeIDSeparator"/>,
	/// so that two volumes of one device are told apart.
	/// </summary>
	public static class Hardware
	{
		/// <summary>
		/// Separates the device's own serial number from the volume id in a device serial.
		/// </summary>
		public const string VolumeIDSeparator = "#";

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
			out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
			StringBuilder fileSystemNameBuffer, int fileSystemNameSize);

		/// <summary>
		/// Joins a device serial and a volume id; either alone when the other is empty.
		/// </summary>
		public static string MakeDeviceSerial(string serial, string volumeId)
		{
			if (string.IsNullOrEmpty(volumeId))
			{
				return serial;
			}
			if (string.IsNullOrEmpty(serial))
			{
				return volumeId;
			}
			return serial + VolumeIDSeparator + volumeId;
		}

		/// <summary>
		/// Gets the device's own serial number: the part before the volume id, or the whole serial
		/// when it carries none.
		/// </summary>
		public static string ExtractOriginalDeviceSerial(string deviceSerial)
		{
			if (deviceSerial == null)
			{
				return null;
			}
			int index = deviceSerial.IndexOf(VolumeIDSeparator, StringComparison.Ordinal);
			return index < 0 ? deviceSerial : deviceSerial.Substring(0, index);
		}

		/// <summary>
		/// Gets a hash of the serial number of the volume on the given drive letter, or null when
		/// the volume has none that can be read.
		/// </summary>
		public static string GetVolumeIDHash(string driveLetter)
		{
			try
			{
				uint serialNumber, maximumComponentLength, flags;
				if (!GetVolumeInformation(driveLetter + @":\", null, 0, out serialNumber, out maximumComponentLength, out flags, null, 0))
				{
					return null;
				}
				return Md5Hex(serialNumber.ToString("X8", CultureInfo.InvariantCulture));
			}
			catch (DllNotFoundException)
			{
				return null;
			}
			catch (EntryPointNotFoundException)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets an id that stays the same on this machine: the system board UUID where the
		/// management service gives it, else the machine name.
		/// </summary>
		public static string GetUniqueID()
		{
			try
			{
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
				{
					foreach (ManagementBaseObject product in searcher.Get())
					{
						string uuid = product["UUID"] as string;
						if (!string.IsNullOrEmpty(uuid))
						{
							return uuid;
						}
					}
				}
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteWarning(e, "No system board id; the machine name is used");
			}
			return Environment.MachineName;
		}

		private static string Md5Hex(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
				StringBuilder hex = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
				}
				return hex.ToString();
			}
		}
	}
}
