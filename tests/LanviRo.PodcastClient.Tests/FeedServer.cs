using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanviRo.PodcastClient.Tests
{
	/// <summary>
	/// Serves fixed documents by path from an HttpListener on 127.0.0.1 on a free port; other
	/// paths answer 404.
	/// </summary>
	internal sealed class FeedServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly Dictionary<string, string> documents = new Dictionary<string, string>();
		private readonly Thread thread;

		public FeedServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			BaseUri = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(BaseUri);
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		public string BaseUri { get; private set; }

		/// <summary>
		/// Serves the text at the path and gives its full address.
		/// </summary>
		public string Add(string path, string text)
		{
			lock (documents)
			{
				documents["/" + path] = text;
			}
			return BaseUri + path;
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				string text;
				lock (documents)
				{
					documents.TryGetValue(context.Request.Url.AbsolutePath, out text);
				}
				if (text == null)
				{
					context.Response.StatusCode = 404;
				}
				else
				{
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					context.Response.ContentType = "application/xml; charset=utf-8";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Stop();
			listener.Close();
		}
	}
}
