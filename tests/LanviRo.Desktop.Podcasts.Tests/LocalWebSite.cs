using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanviRo.Desktop.Podcasts.Tests
{
    /// <summary>
    /// Serves podcast feeds and their MP3 enclosures by path from an HttpListener on 127.0.0.1 on
    /// a free port; other paths answer 404.
    /// </summary>
    internal sealed class LocalWebSite : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> documents = new Dictionary<string, byte[]>();

        public LocalWebSite()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUri = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(BaseUri);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUri { get; private set; }

        /// <summary>
        /// Ten silent MPEG-1 layer III frames, each episode's enclosure.
        /// </summary>
        public static byte[] Mp3()
        {
            byte[] bytes = new byte[4170];
            for (int i = 0; i < bytes.Length; i += 417)
            {
                bytes[i] = 0xFF;
                bytes[i + 1] = 0xFB;
                bytes[i + 2] = 0x90;
            }
            return bytes;
        }

        /// <summary>
        /// Serves (or serves anew) an RSS feed at the path whose items each carry an MP3 enclosure
        /// served here; returns the feed's address.
        /// </summary>
        public string AddFeed(string path, string title, params string[] episodes)
        {
            StringBuilder items = new StringBuilder();
            for (int i = 0; i < episodes.Length; i++)
            {
                string media = BaseUri + path + "-" + i + ".mp3";
                lock (documents)
                    documents["/" + path + "-" + i + ".mp3"] = Mp3();
                items.Append("<item><title>" + episodes[i] + "</title><guid>" + media + "</guid><pubDate>" +
                    new DateTime(2020, 1, 1 + i).ToString("r") + "</pubDate><enclosure url=\"" + media +
                    "\" length=\"4170\" type=\"audio/mpeg\"/></item>");
            }
            lock (documents)
                documents["/" + path] = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>" +
                    title + "</title><link>" + BaseUri + "</link><description>" + title + "</description>" + items + "</channel></rss>");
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

                byte[] document;
                bool found;
                lock (documents)
                    found = documents.TryGetValue(context.Request.Url.AbsolutePath, out document);
                try
                {
                    if (found)
                    {
                        context.Response.ContentLength64 = document.Length;
                        context.Response.OutputStream.Write(document, 0, document.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
