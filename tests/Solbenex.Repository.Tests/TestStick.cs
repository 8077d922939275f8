using System;
using System.Collections.Generic;
using System.Linq;

namespace Solbenex.Repository.Tests
{
	/// <summary>
	/// A USB music player made by "Acme": a temp folder that the mass-storage classes find as a
	/// removable drive (LANVIRO_MSC_FOLDER), which takes the shipped generic device profile: music
	/// under "music/artist/album". Device media ids hold lower-cased paths, as on the case-blind
	/// drives of Windows, so the names on the stick are lower case.
	/// </summary>
	internal sealed class TestStick : IDisposable
	{
		public readonly string Folder;
		private MediaRepositoryManager manager;

		public TestStick()
		{
			Folder = TestEnvironment.NewFolder("stick");
			Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", Folder);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
			Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "Acme Player");
		}

		/// <summary>
		/// Announces the connected devices and gives the repository of the stick, as the program
		/// shows it: through the proxy that keeps the device database.
		/// </summary>
		public ProxyMediaRepository Open()
		{
			manager = new MediaRepositoryManager(true, false, false, false);
			List<IMediaRepository> arrived = new List<IMediaRepository>();
			manager.ArrivedEvent += arrived.Add;
			manager.AnnounceConnectedRepositories();
			return arrived.OfType<ProxyMediaRepository>().Single(repository => repository.Name == "Generic device");
		}

		public void Dispose()
		{
			if (manager != null)
				manager.Dispose();
			Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", null);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", null);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", null);
		}
	}
}
