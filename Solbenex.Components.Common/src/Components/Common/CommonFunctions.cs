using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Solbenex.Components.Common.Properties;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Rules shared by the whole program: where its files live, how names and sizes are shown,
	/// which system it runs on, and the application-wide shutdown flag.
	/// </summary>
	public static class CommonFunctions
	{
		/// <summary>
		/// Name of the program's folders under the user's application data folders.
		/// </summary>
		private const string AppFolderName = "lanviRo";

		/// <summary>
		/// Folder of the desktop program's own files inside the user's application folder.
		/// </summary>
		private const string DesktopFolderName = "Desktop";

		/// <summary>
		/// Folder beside the program that holds the device adapter files.
		/// </summary>
		private const string AdaptersFolderName = "Adapters";

		/// <summary>
		/// GEOID of Japan (GEOCLASS_NATION).
		/// </summary>
		private const int JapanGeoId = 122;

		private const uint GeoClassNation = 16;

		/// <summary>
		/// Longest path the file system APIs of the program accept.
		/// </summary>
		public const int MaxPath = 260;

		private static readonly ManualResetEvent appShutdownEvent = new ManualResetEvent(false);
		private static string appPath;

		[DllImport("kernel32.dll", EntryPoint = "GetUserGeoID")]
		private static extern int NativeGetUserGeoID(uint geoClass);

		/// <summary>
		/// Gets or sets whether the application is shutting down; setting it signals
		/// <see cref="AppShutdownEvent"/> so waiting workers stop.
		/// </summary>
		public static bool AppShutdown
		{
			get { return appShutdownEvent.WaitOne(0); }
			set
			{
				if (value)
				{
					appShutdownEvent.Set();
				}
				else
				{
					appShutdownEvent.Reset();
				}
			}
		}

		/// <summary>
		/// Gets the handle signalled when the application starts shutting down.
		/// </summary>
		public static WaitHandle AppShutdownEvent
		{
			get { return appShutdownEvent; }
		}

		/// <summary>
		/// Gets or sets the main window's control, whose thread receives device notifications.
		/// </summary>
		public static Control MainApplicationControl { get; set; }

		/// <summary>
		/// Gets the version of the running program.
		/// </summary>
		public static string LanviRoVersion
		{
			get
			{
				Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(CommonFunctions).Assembly;
				return assembly.GetName().Version.ToString();
			}
		}

		/// <summary>
		/// Gets the picture shown for a person without one.
		/// </summary>
		public static Thumbnail PersonDefaultThumbnail
		{
			get { return new Thumbnail(Resources.PersonMissing, ThumbnailSharing.Private, true); }
		}

		/// <summary>
		/// Runs the method, logging any exception it throws.
		/// </summary>
		/// <returns>Whether the method ran without an exception.</returns>
		public static bool Try(MethodDelegate method)
		{
			try
			{
				method();
				return true;
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, "Call failed: " + method.Method.Name);
				return false;
			}
		}

		/// <summary>
		/// Remembers the folder the program runs from and makes it the current directory, so the
		/// paths built from the program's location hold. Runs first at start-up.
		/// </summary>
		public static void SetDTAppPath()
		{
			Assembly entry = Assembly.GetEntryAssembly();
			appPath = entry != null ? Path.GetDirectoryName(entry.Location) : AppDomain.CurrentDomain.BaseDirectory;
			Environment.CurrentDirectory = appPath;
		}

		/// <summary>
		/// Gets the folder of the device adapter files beside the program.
		/// </summary>
		public static string GetAdaptersPath()
		{
			return Path.Combine(appPath ?? AppDomain.CurrentDomain.BaseDirectory, AdaptersFolderName);
		}

		/// <summary>
		/// Gets the program's folder in the user's roaming application data, creating it.
		/// </summary>
		public static string GetUserAppDataPath()
		{
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppFolderName);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Gets the desktop program's folder inside <see cref="GetUserAppDataPath"/>, creating it.
		/// The log, sync databases, thumbnails and device files live here.
		/// </summary>
		public static string GetUserDesktopAppDataPath()
		{
			string path = Path.Combine(GetUserAppDataPath(), DesktopFolderName);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Gets the program's folder in the user's local application data; it holds one folder per
		/// signed-in user. It is not created here.
		/// </summary>
		public static string LocalDataFolderPath()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppFolderName);
		}

		/// <summary>
		/// Gets the local data folder of one user (not created here).
		/// </summary>
		public static string LocalDataFolderPath(string userId)
		{
			return Path.Combine(LocalDataFolderPath(), userId);
		}

		/// <summary>
		/// Makes a file or folder name from any text: characters a file name cannot hold become
		/// '_', and surrounding spaces and trailing dots go.
		/// </summary>
		public static string Sanitize(string name)
		{
			if (name == null)
			{
				return null;
			}
			StringBuilder result = new StringBuilder(name.Length);
			char[] invalid = Path.GetInvalidFileNameChars();
			foreach (char c in name)
			{
				result.Append(Array.IndexOf(invalid, c) >= 0 || c == ':' || c == '\\' || c == '/' || c == '*' || c == '?' || c == '"' || c == '<' || c == '>' || c == '|' ? '_' : c);
			}
			return result.ToString().Trim().TrimEnd('.');
		}

		/// <summary>
		/// Gets the path itself when no file is there, else the first free "name (n).ext" beside it.
		/// </summary>
		public static string GetNextAvailableFileName(string path)
		{
			string candidate = path;
			for (int index = 1; File.Exists(candidate) || Directory.Exists(candidate); index++)
			{
				candidate = GetNextAvailableFileName(path, index, true);
			}
			return candidate;
		}

		/// <summary>
		/// Gets the path with " (index)" before its extension when useIndex is set, else the path.
		/// </summary>
		public static string GetNextAvailableFileName(string path, int index, bool useIndex)
		{
			if (!useIndex)
			{
				return path;
			}
			string name = string.Format(CultureInfo.InvariantCulture, "{0} ({1}){2}",
				Path.GetFileNameWithoutExtension(path), index, Path.GetExtension(path));
			return Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, name);
		}

		/// <summary>
		/// Gets the number of single-character edits that turn one text into the other.
		/// </summary>
		public static int GetLevenshteinDistance(string first, string second)
		{
			first = first ?? string.Empty;
			second = second ?? string.Empty;
			int[] previous = new int[second.Length + 1];
			int[] current = new int[second.Length + 1];
			for (int j = 0; j <= second.Length; j++)
			{
				previous[j] = j;
			}
			for (int i = 1; i <= first.Length; i++)
			{
				current[0] = i;
				for (int j = 1; j <= second.Length; j++)
				{
					int cost = first[i - 1] == second[j - 1] ? 0 : 1;
					current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
				}
				int[] swap = previous;
				previous = current;
				current = swap;
			}
			return previous[second.Length];
		}

		/// <summary>
		/// Shows a size in whole kilobytes, rounded up, so any non-empty file shows at least 1 KB.
		/// </summary>
		public static string ConvertBytesToKBString(ulong bytes)
		{
			ulong kilobytes = (bytes + 1023) / 1024;
			if (kilobytes <= 1)
			{
				return bytes == 0 ? string.Format(CultureInfo.CurrentCulture, Resources.KB, 0) : Resources.OneKB;
			}
			return string.Format(CultureInfo.CurrentCulture, Resources.KB, kilobytes.ToString("N0", CultureInfo.CurrentCulture));
		}

		/// <summary>
		/// Shows a date in the user's short date and time form; an unset date shows nothing.
		/// </summary>
		public static string DateToString(DateTime date)
		{
			if (date == DateTime.MinValue || date == DateTime.MaxValue)
			{
				return string.Empty;
			}
			return date.ToString("g", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Shows a duration as m:ss, or h:mm:ss from one hour on.
		/// </summary>
		public static string DurationString(TimeSpan duration)
		{
			if (duration < TimeSpan.Zero)
			{
				duration = TimeSpan.Zero;
			}
			if (duration.TotalHours >= 1)
			{
				return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)duration.TotalHours, duration.Minutes, duration.Seconds);
			}
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", duration.Minutes, duration.Seconds);
		}

		/// <summary>
		/// Gets the size that fits the original into the bounds keeping its proportions; an
		/// original smaller than the bounds is enlarged.
		/// </summary>
		public static Size ConvertToNewDimension(Size original, Size bounds)
		{
			if (original.Width <= 0 || original.Height <= 0)
			{
				return bounds;
			}
			double scale = Math.Min((double)bounds.Width / original.Width, (double)bounds.Height / original.Height);
			return new Size(Math.Max(1, (int)(original.Width * scale)), Math.Max(1, (int)(original.Height * scale)));
		}

		/// <summary>
		/// Draws the image at the given size into a new image; the original is left as it is.
		/// </summary>
		public static Image ResizeImage(Image image, Size size)
		{
			return ResizeImage(image, size, false);
		}

		/// <summary>
		/// Draws the image into a new image of the given size, or, keeping its proportions, of the
		/// size that fits it into the given one.
		/// </summary>
		public static Image ResizeImage(Image image, Size size, bool keepAspectRatio)
		{
			Size target = keepAspectRatio ? ConvertToNewDimension(image.Size, size) : size;
			Bitmap result = new Bitmap(target.Width, target.Height);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, new Rectangle(Point.Empty, target));
			}
			return result;
		}

		public static int LoWord(int value)
		{
			return (short)(value & 0xFFFF);
		}

		public static int HiWord(int value)
		{
			return (short)((value >> 16) & 0xFFFF);
		}

		/// <summary>
		/// Gets the point packed into a window message's lParam (signed x and y).
		/// </summary>
		public static Point PointFromLParam(IntPtr lParam)
		{
			int value = unchecked((int)lParam.ToInt64());
			return new Point(LoWord(value), HiWord(value));
		}

		/// <summary>
		/// Opens the address in the user's browser.
		/// </summary>
		/// <returns>Whether the browser could be started.</returns>
		public static bool OpenBrowser(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return false;
			}
			try
			{
				Process.Start(url);
				return true;
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, "Failed to open browser for " + url);
				return false;
			}
		}

		/// <summary>
		/// Opens the file with the program the system associates with it.
		/// </summary>
		public static void OpenFile(string path)
		{
			try
			{
				Process.Start(path);
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, "Failed to open " + path);
			}
		}

		public static bool IsValidEmail(string email)
		{
			return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}

		/// <summary>
		/// Gets whether a web request failed with HTTP 403 Forbidden.
		/// </summary>
		public static bool IsHttpForbidden(Exception e)
		{
			WebException webException = e as WebException;
			HttpWebResponse response = webException == null ? null : webException.Response as HttpWebResponse;
			return response != null && response.StatusCode == HttpStatusCode.Forbidden;
		}

		public static bool IsVistaOrLater()
		{
			OperatingSystem os = Environment.OSVersion;
			return os.Platform == PlatformID.Win32NT && os.Version.Major >= 6;
		}

		public static bool IsWin7OrLater()
		{
			OperatingSystem os = Environment.OSVersion;
			return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 1);
		}

		/// <summary>
		/// Gets the major version of the installed Internet Explorer, 0 when there is none. From
		/// version 10 on the "Version" value stays at 9.x and "svcVersion" holds the real one.
		/// </summary>
		public static int GetMajorIEVersion()
		{
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
				{
					if (key == null)
					{
						return 0;
					}
					string version = (key.GetValue("svcVersion") ?? key.GetValue("Version")) as string;
					int major;
					if (version != null && int.TryParse(version.Split('.')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major))
					{
						return major;
					}
				}
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, "Failed to read the Internet Explorer version");
			}
			return 0;
		}

		/// <summary>
		/// Gets the user's geographical location of the given class (16 = nation); off Windows the
		/// location of the current region.
		/// </summary>
		public static int GetUserGeoID(uint geoClass)
		{
			try
			{
				return NativeGetUserGeoID(geoClass);
			}
			catch (DllNotFoundException)
			{
			}
			catch (EntryPointNotFoundException)
			{
			}
			return RegionInfo.CurrentRegion.GeoId;
		}

		/// <summary>
		/// Gets whether the user's location is Japan, where some features are not offered.
		/// </summary>
		public static bool InJapan()
		{
			return GetUserGeoID(GeoClassNation) == JapanGeoId;
		}

		/// <summary>
		/// Waits, keeping the window messages flowing, until the lock is free (another thread has
		/// left it) or the seconds have passed. The lock is not kept.
		/// </summary>
		/// <returns>Whether the lock was free in time.</returns>
		public static bool TryEnterWithMessagePumpAndTimeout(object lockObject, int seconds)
		{
			DateTime deadline = DateTime.UtcNow.AddSeconds(seconds);
			do
			{
				if (Monitor.TryEnter(lockObject, 50))
				{
					Monitor.Exit(lockObject);
					return true;
				}
				Application.DoEvents();
			}
			while (DateTime.UtcNow < deadline);
			return false;
		}

		/// <summary>
		/// Gets the number of channels of a layout (0 when unknown).
		/// </summary>
		public static uint ChannelCount(Channels channels)
		{
			return (uint)channels;
		}

		/// <summary>
		/// Gets the layout of a number of channels; Unknown for counts without one.
		/// </summary>
		public static Channels ChannelEnum(uint count)
		{
			return Enum.IsDefined(typeof(Channels), (int)count) ? (Channels)count : Channels.Unknown;
		}
	}
}
