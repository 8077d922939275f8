using System;
using System.IO;
using Xunit;

// The program's data folders, the stick's folder and the adapters folder are process-wide, so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solbenex.Repository.Tests
{
	/// <summary>
	/// Points the user's application data folders (where the program keeps its databases,
	/// thumbnail caches and artwork) at a temp folder for this test run.
	/// </summary>
	internal static class TestEnvironment
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "repository-" + Guid.NewGuid().ToString("N"));

		static TestEnvironment()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
			AppDomain.CurrentDomain.ProcessExit += delegate
			{
				try
				{
					Directory.Delete(Root, true);
				}
				catch (Exception)
				{
					// Files still held by background threads of the tests stay behind.
				}
			};
		}

		/// <summary>
		/// A new empty folder under the run's temp folder.
		/// </summary>
		public static string NewFolder(string name)
		{
			string folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
