using System;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceAdapters;
using AudioEncoding = Solbenex.Components.DeviceAdapters.AudioEncoding;
using FileFormat = Solbenex.Components.DeviceAdapters.FileFormat;

namespace Solbenex.Repository.Tests
{
	/// <summary>
	/// A USB music player made by "Acme": a temp folder that the mass-storage classes find as a
	/// removable drive (LANVIRO_MSC_FOLDER), and the device profile (adapter) for it in the
	/// program's adapters folder: music under "music/artist/album", MP3 played as it is. Device
	/// media ids hold lower-cased paths, as on the case-blind drives of Windows, so the names on
	/// the stick are lower case.
	/// </summary>
	internal sealed class TestStick : IDisposable
	{
		public readonly string Folder;

		public TestStick()
		{
			Folder = TestEnvironment.NewFolder("stick");
			Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", Folder);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
			Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "Acme Player");

			string adapters = CommonFunctions.GetAdaptersPath();
			Directory.CreateDirectory(adapters);
			AdapterSerializer.Serialize(Path.Combine(adapters, "acme.xml"), new Adapter
			{
				Guid = Guid.NewGuid().ToString(),
				Name = "Acme Player",
				Type = DeviceType.MediaPlayer,
				Identifiers = new[] { new Identifier { Manufacturer = "Acme", Protocol = Protocol.Msc, ProtocolSpecified = true } },
				MusicFolder = new MusicFolder { Value = "music", MusicSubfolder = MusicSubfolder.ArtistAlbum, MusicSubfolderSpecified = true },
				ImageFolder = new ImageFolder { Value = "Pictures" },
				VideoFolder = new MediaFolder { Value = "Video" },
				SearchWhitelist = new string[0],
				SearchBlacklist = new string[0],
				AudioDecoders = new[] { new AudioDecoder { FileFormats = new[] { FileFormat.Mpg }, Audio = new AudioCapabilities { Encodings = new[] { AudioEncoding.Mp3 } } } },
			});
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", null);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", null);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", null);
			File.Delete(Path.Combine(CommonFunctions.GetAdaptersPath(), "acme.xml"));
		}
	}
}
