// Stands in for the UPnP/DLNA media server of LanviRo.UPnP (UPnPServer), which shares the desktop
// library on the local network under a friendly name. This stand-in opens no network port: it keeps
// whether it is sharing and under which name, and reports that in its properties and in the trace.
using System;
using System.Diagnostics;
using System.Globalization;

namespace LanviRo.UPnP
{
	public sealed class UPnPServer : IDisposable
	{
		private static readonly object instanceLock = new object();
		private static UPnPServer instance;

		private readonly object stateLock = new object();

		private UPnPServer()
		{
		}

		/// <summary>
		/// The one server of the process; a new one is made after the last was disposed.
		/// </summary>
		public static UPnPServer Instance
		{
			get
			{
				lock (instanceLock)
				{
					if (instance == null)
						instance = new UPnPServer();
					return instance;
				}
			}
		}

		public bool IsRunning { get; private set; }

		/// <summary>
		/// The name the library is shared under; null before the first Start.
		/// </summary>
		public string FriendlyName { get; private set; }

		/// <summary>
		/// Starts sharing under the name, or renames the share when already started.
		/// </summary>
		public void Start(string friendlyName)
		{
			if (friendlyName == null)
				throw new ArgumentNullException("friendlyName");

			lock (stateLock)
			{
				FriendlyName = friendlyName;
				IsRunning = true;
			}
			Trace.WriteLine(ToString());
		}

		public void Stop()
		{
			lock (stateLock)
			{
				if (!IsRunning)
					return;
				IsRunning = false;
			}
			Trace.WriteLine(ToString());
		}

		public void Dispose()
		{
			Stop();
			lock (instanceLock)
			{
				if (instance == this)
					instance = null;
			}
		}

		public override string ToString()
		{
			return IsRunning
				? string.Format(CultureInfo.InvariantCulture, "UPnP media server: sharing the library as \"{0}\"", FriendlyName)
				: "UPnP media server: not sharing";
		}
	}
}
