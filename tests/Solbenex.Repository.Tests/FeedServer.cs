using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Solbenex.Repository.Tests
{
	/// <summary>
	/// Serves documents by path from an HttpListener on 127.0.0.1 on a free port; other paths
	/// answer 404.
	/// </summary>
	internal sealed class FeedServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly Dictionary<string, string> documents = new Dictionary<string, string>();

		public FeedServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			BaseUri = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(BaseUri);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string BaseUri { get; private set; }

		/// <summary>
		/// Serves the text at the path (replacing what was there) and gives its full address.
		/// </summary>
		public string Add(string path, string text)
		{
			lock (documents)
			{
				documents["/" + path] = text;
			}
			return BaseUri + path;
		}

		/// <summary>
		/// An RSS feed with one audio episode per title, each enclosure on the serving host.
		/// </summary>
		public static string Rss(string host, params string[] titles)
		{
			StringBuilder items = new StringBuilder();
			foreach (string title in titles)
			{
				items.Append("<item><title>" + title + "</title><pubDate>Mon, 09 Jun 2003 04:00:00 GMT</pubDate>" +
					"<enclosure url=\"" + host + title + ".mp3\" length=\"1000\" type=\"audio/mpeg\"/></item>");
			}
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel>" +
				"<title>Local Show</title><link>" + host + "show</link><description>A local show</description>" +
				items + "</channel></rss>";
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
