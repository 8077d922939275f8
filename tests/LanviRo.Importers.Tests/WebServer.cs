using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanviRo.Importers.Tests
{
    /// <summary>
    /// Serves fixed replies by path from 127.0.0.1 on a free port; other paths get 404.
    /// </summary>
    public sealed class WebServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, KeyValuePair<string, byte[]>> replies = new Dictionary<string, KeyValuePair<string, byte[]>>();

        public WebServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Root { get; private set; }

        public void Add(string path, string contentType, byte[] content)
        {
            lock (replies)
                replies["/" + path] = new KeyValuePair<string, byte[]>(contentType, content);
        }

        public void Add(string path, string contentType, string content)
        {
            Add(path, contentType, Encoding.UTF8.GetBytes(content));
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
                KeyValuePair<string, byte[]> reply;
                bool found;
                lock (replies)
                    found = replies.TryGetValue(context.Request.Url.AbsolutePath, out reply);
                if (found)
                {
                    context.Response.ContentType = reply.Key;
                    context.Response.ContentLength64 = reply.Value.Length;
                    context.Response.OutputStream.Write(reply.Value, 0, reply.Value.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
