using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanviRo.Tests
{
    /// <summary>
    /// A web server on 127.0.0.1 on a free port: it serves what Add puts at each path, answers the
    /// other paths with the reply given (404 where none is given), and keeps each request's path,
    /// Authorization header and body.
    /// </summary>
    public class WebServer : IDisposable
    {
        private readonly Dictionary<string, KeyValuePair<string, byte[]>> documents = new Dictionary<string, KeyValuePair<string, byte[]>>();
        private readonly Func<HttpListenerRequest, byte[]> reply;
        private HttpListener listener;

        public WebServer()
            : this(null)
        {
        }

        public WebServer(Func<HttpListenerRequest, byte[]> reply)
            : this(FreePort, reply)
        {
        }

        /// <summary>
        /// At the port that port gives: while that port is taken (another test process may hold
        /// it for a while), at the next one it gives, for up to three minutes.
        /// </summary>
        protected WebServer(Func<int> port, Func<HttpListenerRequest, byte[]> reply)
        {
            this.reply = reply;
            for (DateTime end = DateTime.Now.AddMinutes(3); listener == null; )
            {
                try
                {
                    Port = port();
                    BaseUri = "http://127.0.0.1:" + Port + "/";
                    listener = new HttpListener();
                    listener.Prefixes.Add(BaseUri);
                    listener.Start();
                }
                catch (Exception) when (DateTime.Now < end)
                {
                    listener = null;
                    Thread.Sleep(500);
                }
            }
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        public string BaseUri { get; private set; }

        public List<string> Requests { get; } = new List<string>();

        /// <summary>
        /// A port on 127.0.0.1 that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Serves (or serves anew) the content at the path, of the content type (none where null),
        /// and gives its full address.
        /// </summary>
        public string Add(string path, string contentType, byte[] content)
        {
            lock (documents)
                documents["/" + path] = new KeyValuePair<string, byte[]>(contentType, content);
            return BaseUri + path;
        }

        public string Add(string path, string contentType, string content)
        {
            return Add(path, contentType, Encoding.UTF8.GetBytes(content));
        }

        /// <summary>
        /// Serves the XML document at the path and gives its full address.
        /// </summary>
        public string Add(string path, string xml)
        {
            return Add(path, "application/xml; charset=utf-8", xml);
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
                try
                {
                    Answer(context);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }

        /// <summary>
        /// Keeps the request and answers it with the document at its path, else with the reply.
        /// </summary>
        protected virtual void Answer(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            lock (Requests)
                Requests.Add(context.Request.Url.AbsolutePath + " " + context.Request.Headers["Authorization"] + "\n" + body);
            KeyValuePair<string, byte[]> document;
            bool found;
            lock (documents)
                found = documents.TryGetValue(context.Request.Url.AbsolutePath, out document);
            byte[] answer = found ? document.Value : reply != null ? reply(context.Request) : null;
            if (answer == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            if (document.Key != null)
                context.Response.ContentType = document.Key;
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
