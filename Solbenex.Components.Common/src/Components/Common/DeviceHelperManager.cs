using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Starts and stops the device helper, the small program beside the application that starts
	/// it when a device is connected. While the application runs it holds the helper's mutex;
	/// the helper takes over once the application has exited.
	/// </summary>
	public static class DeviceHelperManager
	{
		private const string HelperName = "lanviRo.DeviceHelper";
		private const string MutexName = "Global\\lanviRo.DeviceHelper{A1BAA9D2-DBE1-4a4a-BAAF-7E0DC9883F5F}";

		private static Mutex helperMutex;

		/// <summary>
		/// Takes the helper's mutex, asking a running helper to close and waiting up to ten
		/// seconds for it to let go.
		/// </summary>
		public static void Initialize()
		{
			try
			{
				bool isFirst;
				helperMutex = new Mutex(true, MutexName, out isFirst);
				if (!isFirst)
				{
					ShutdownDeviceHelper();
					try
					{
						isFirst = helperMutex.WaitOne(TimeSpan.FromSeconds(10));
					}
					catch (AbandonedMutexException)
					{
						isFirst = true;
					}
					if (!isFirst)
					{
						ErrorLog.Default.WriteMessage("unable to gain the device helper mutex");
						helperMutex.Close();
						helperMutex = null;
					}
				}
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, "Unable to setup device helper!");
			}
		}

		/// <summary>
		/// Lets go of the helper's mutex taken by <see cref="Initialize"/>.
		/// </summary>
		public static void Release()
		{
			if (helperMutex != null)
			{
				try
				{
					helperMutex.ReleaseMutex();
				}
				catch (ApplicationException e)
				{
					ErrorLog.Default.WriteError(e, "Device helper mutex not held");
				}
				helperMutex.Close();
				helperMutex = null;
			}
		}

		/// <summary>
		/// Starts the device helper beside the application unless it is running already.
		/// </summary>
		public static void StartDeviceHelper()
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelperName + ".exe");
			if (Process.GetProcessesByName(HelperName).Length > 0)
			{
				return;
			}
			if (!File.Exists(path))
			{
				ErrorLog.Default.WriteWarning("Device helper not found: " + path);
				return;
			}
			Process.Start(path);
		}

		/// <summary>
		/// Asks every running device helper to close its main window.
		/// </summary>
		public static void ShutdownDeviceHelper()
		{
			foreach (Process helper in Process.GetProcessesByName(HelperName))
			{
				using (helper)
				{
					helper.CloseMainWindow();
				}
			}
		}
	}
}
