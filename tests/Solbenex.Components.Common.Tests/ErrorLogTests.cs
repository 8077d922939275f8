/*
 * Checks ErrorLog on a log file in a temporary folder of its own. xUnit makes a new instance per
 * test and calls Dispose after each one, which deletes the folder. The tests cover the text an
 * error entry carries, the rolling of a full file to a .old copy, and traces that depend on a
 * domain being switched on.
 */
using System;
using System.IO;
using Solbenex.Components.Common;
using Xunit;

namespace Solbenex.Components.Common.Tests
{
	public class ErrorLogTests : IDisposable
	{
		/// <summary>
		/// Nothing in the test creates this folder, so ErrorLog must create it; otherwise Dispose
		/// would fail to delete it.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "errorlog-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Fact]
		public void WriteErrorAppendsMessageAndExceptionToTheFile()
		{
			string path = Path.Combine(folder, "test.log");
			// The second argument is the size limit, and a megabyte is far above what this test
			// writes.
			ErrorLog log = new ErrorLog(path, 1024 * 1024);

			log.WriteError(new InvalidOperationException("disk gone"), "Failed to copy");

			string text = File.ReadAllText(path);
			Assert.Contains("[Error]", text);
			Assert.Contains("Failed to copy", text);
			Assert.Contains("System.InvalidOperationException: disk gone", text);
		}

		[Fact]
		public void FullFileIsRolledToOldAndANewOneStarted()
		{
			string path = Path.Combine(folder, "test.log");
			// The first message, over 250 characters, is already past the 200 limit. The second
			// write therefore moves the file to test.log.old and starts a new test.log.
			ErrorLog log = new ErrorLog(path, 200);

			log.WriteMessage("first " + new string('x', 250));
			log.WriteMessage("second");

			Assert.Contains("first", File.ReadAllText(path + ".old"));
			string current = File.ReadAllText(path);
			Assert.Contains("second", current);
			Assert.DoesNotContain("first", current);
		}

		[Fact]
		public void DomainTraceIsWrittenOnlyWhileItsDomainIsOn()
		{
			string path = Path.Combine(folder, "test.log");
			ErrorLog log = new ErrorLog(path, 1024 * 1024);

			// Sync starts off, so this trace is dropped until ToggleDomain switches it on.
			log.Trace("sync off", ErrorDomain.Sync);
			log.ToggleDomain(ErrorDomain.Sync);
			log.Trace("sync on", ErrorDomain.Sync);

			string text = File.ReadAllText(path);
			Assert.DoesNotContain("sync off", text);
			Assert.Contains("sync on", text);
		}
	}
}
