// Stands in for Transcoder.Server.exe, the transcoding server program: it opens the IPC port
// "DTTranscoder", serves the project's RemoteTranscoder there as Transcoder.rem, and ends when the
// client process it works for ends. On Windows it runs a message loop, so that the client's
// WaitForInputIdle returns once the port is open.
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;

using Solbenex.Components.Transcode;

namespace TranscoderServer
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			var properties = new Hashtable();
			properties["portName"] = "DTTranscoder";
			var serverProvider = new BinaryServerFormatterSinkProvider();
			serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);

			RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteTranscoder), "Transcoder.rem", WellKnownObjectMode.Singleton);

			var watcher = new Thread(ExitWithClient);
			watcher.IsBackground = true;
			watcher.Start();

			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				Application.Run();
			else
				Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Asks the client for its process id and waits for that process to end; a client that can't
		/// be reached ends the server too.
		/// </summary>
		static void ExitWithClient()
		{
			try
			{
				var appInfo = (IDTAppInfo)Activator.GetObject(typeof(IDTAppInfo), RemoteTranscoder.ClientAppInfoUrl);
				var client = Process.GetProcessById(appInfo.GetProcessID());
				// Polled: Mono's WaitForExit does not wait for a process that is not its child.
				while (!client.HasExited)
					Thread.Sleep(1000);
			}
			catch (Exception)
			{
			}

			Environment.Exit(0);
		}
	}
}
