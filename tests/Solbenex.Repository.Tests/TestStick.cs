using System;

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

		public TestStick()
		{
			Folder = TestEnvironment.NewFolder("stick");
			Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", Folder);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
			Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "Acme Player");
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", null);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", null);
			Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", null);
		}
	}
}
