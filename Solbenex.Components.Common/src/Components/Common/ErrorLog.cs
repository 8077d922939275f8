namespace Solbenex.Components.Common
{
	using System;
	using System.Configuration;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Threading;
	using Solbenex.Components.Common.Properties;

	/// <summary>
	/// The application's log file. Every entry is appended to the file at once, so the file is
	/// complete when the process crashes; the crash reporter and the diagnostics package read it
	/// from <see cref="LogFilePath"/>. Once the file reaches its size limit it is moved to the
	/// same name with ".old" added (replacing the earlier one) and a new file is started, so the
	/// log never takes more than twice the limit.
	/// </summary>
	public class ErrorLog
	{
		/// <summary>
		/// Name of the log file in the user's application data folder.
		/// </summary>
		private const string LogFileName = "lanviRo.log";

		/// <summary>
		/// Size at which the log file is rolled over.
		/// </summary>
		private const long DefaultMaxLogSize = 4 * 1024 * 1024;

		/// <summary>
		/// Application setting holding the address the crash log is posted to.
		/// </summary>
		private const string CrashLogUrlSetting = "CrashLogUploadUrl";

		private static readonly object defaultLock = new object();
		private static ErrorLog defaultLog;

		private readonly object writeLock = new object();
		private readonly string filePath;
		private readonly long maxLogSize;

		/// <summary>
		/// Gets the application's log.
		/// </summary>
		public static ErrorLog Default
		{
			get
			{
				lock (defaultLock)
				{
					if (defaultLog == null)
					{
						defaultLog = new ErrorLog(LogFilePath, DefaultMaxLogSize);
					}
					return defaultLog;
				}
			}
		}

		/// <summary>
		/// Gets the full path of the application's log file.
		/// </summary>
		public static string LogFilePath
		{
			get { return Path.Combine(CommonFunctions.GetUserDesktopAppDataPath(), LogFileName); }
		}

		/// <summary>
		/// Creates a log writing to the given file, rolled over at the given size.
		/// </summary>
		internal ErrorLog(string filePath, long maxLogSize)
		{
			string directory = Path.GetDirectoryName(filePath);
			if (string.IsNullOrEmpty(directory))
			{
				throw new ArgumentException(Resources.InvaildErrorDirPathMessage, "filePath");
			}
			this.filePath = filePath;
			this.maxLogSize = maxLogSize;
			this.LogDomains = ErrorDomain.Undefined;
		}

		/// <summary>
		/// Gets or sets whether trace entries are written.
		/// </summary>
		public bool EnableTracing { get; set; }

		/// <summary>
		/// Gets or sets the domains whose trace entries are written.
		/// </summary>
		public ErrorDomain LogDomains { get; set; }

		/// <summary>
		/// Switches trace entries of one domain on or off.
		/// </summary>
		public void ToggleDomain(ErrorDomain domain)
		{
			LogDomains ^= domain;
		}

		public void Write(ErrorType type, string message)
		{
			WriteEntry(type, null, message);
		}

		public void WriteMessage(string message)
		{
			WriteEntry(ErrorType.Info, null, message);
		}

		public void Trace(string message)
		{
			Trace(message, ErrorDomain.Undefined);
		}

		/// <summary>
		/// Undefined traces are written while tracing is on; traces of a domain while that domain
		/// is in <see cref="LogDomains"/>.
		/// </summary>
		public void Trace(string message, ErrorDomain domain)
		{
			bool enabled = domain == ErrorDomain.Undefined ? EnableTracing : (LogDomains & domain) != 0;
			if (enabled)
			{
				WriteEntry(ErrorType.Trace, null, message);
			}
		}

		public void Trace(Exception e, string message)
		{
			if (EnableTracing)
			{
				WriteEntry(ErrorType.Trace, e, message);
			}
		}

		public void WriteWarning(string message)
		{
			WriteEntry(ErrorType.Warning, null, message);
		}

		public void WriteWarning(Exception e, string message)
		{
			WriteEntry(ErrorType.Warning, e, message);
		}

		public void WriteError(string message)
		{
			WriteEntry(ErrorType.Error, null, message);
		}

		public void WriteError(Exception e, string message)
		{
			WriteEntry(ErrorType.Error, e, message);
		}

		public void WriteFatalError(string message)
		{
			WriteEntry(ErrorType.Fatal, null, message);
		}

		public void WriteFatalError(Exception e, string message)
		{
			WriteEntry(ErrorType.Fatal, e, message);
		}

		/// <summary>
		/// Sends the log file without telling anyone when it has gone.
		/// </summary>
		public void SendCrashLog()
		{
			SendCrashLog(null);
		}

		/// <summary>
		/// Posts a copy of the log file, on a background thread, to the address in the
		/// "CrashLogUploadUrl" application setting, and calls <paramref name="sent"/> once it has
		/// gone. Without that setting, or when the post fails, nothing is called, so callers
		/// that keep a "send on next start" flag try again later.
		/// </summary>
		public static void SendCrashLog(Action sent)
		{
			string url = ConfigurationManager.AppSettings[CrashLogUrlSetting];
			if (string.IsNullOrEmpty(url))
			{
				Default.WriteMessage("Crash log not sent: no " + CrashLogUrlSetting + " application setting");
				return;
			}

			ErrorLog log = Default;
			ThreadPool.QueueUserWorkItem(state =>
			{
				string copyPath = Path.GetTempFileName();
				try
				{
					lock (log.writeLock)
					{
						if (File.Exists(log.filePath))
						{
							File.Copy(log.filePath, copyPath, true);
						}
					}

					using (WebClient client = new WebClient())
					{
						client.Proxy = Proxy.GetProxy();
						client.UploadFile(url, "POST", copyPath);
					}

					if (sent != null)
					{
						sent();
					}
				}
				catch (Exception e)
				{
					log.WriteError(e, "Failed to send the crash log");
				}
				finally
				{
					try
					{
						File.Delete(copyPath);
					}
					catch (IOException)
					{
					}
				}
			});
		}

		private void WriteEntry(ErrorType type, Exception e, string message)
		{
			StringBuilder entry = new StringBuilder();
			Thread thread = Thread.CurrentThread;
			entry.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1:yyyy-MM-dd HH:mm:ss.fff} [{2}] thread {3} {4}\r\n",
				Resources.DateTime, DateTime.Now, type, thread.ManagedThreadId, thread.Name);
			if (!string.IsNullOrEmpty(message))
			{
				entry.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}\r\n",
					e == null ? Resources.ErrorDetail : Resources.AdditionalInformation, message);
			}
			if (e != null)
			{
				entry.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}\r\n", Resources.Exception, e);
			}

			lock (writeLock)
			{
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(filePath));
					FileInfo file = new FileInfo(filePath);
					if (file.Exists && file.Length >= maxLogSize)
					{
						string oldPath = filePath + ".old";
						File.Delete(oldPath);
						File.Move(filePath, oldPath);
					}
					File.AppendAllText(filePath, entry.ToString(), Encoding.UTF8);
				}
				catch (Exception writeFailure)
				{
					// The log must never break its caller; a file that cannot be written only
					// reaches the debugger.
					System.Diagnostics.Trace.WriteLine(writeFailure.ToString());
					System.Diagnostics.Trace.WriteLine(entry.ToString());
				}
			}
		}
	}
}
