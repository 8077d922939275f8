using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Solbenex.Components.Device;

namespace LanviRo.Tests
{
    /// <summary>
    /// The AirSync app of a phone: a listener on 127.0.0.1 that answers the DNTP requests as "Pat's
    /// Phone" made by "Pat Phones", signs in the passcode "1234" with the token "secret", and lists
    /// the files of Music in its Music folder.
    /// </summary>
    public sealed class PhoneApp : WebServer
    {
        private static readonly string Passcode = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes("1234")));

        /// <summary>
        /// At the app's own port.
        /// </summary>
        public PhoneApp()
            : this(() => DntpDeviceManager.DefaultPort)
        {
        }

        /// <summary>
        /// At the port that port gives (not public: a class fixture has one public constructor).
        /// </summary>
        internal PhoneApp(Func<short> port)
            : base(() => port(), null)
        {
        }

        /// <summary>
        /// The files in the phone's Music folder by name, each with what reading it gives (nothing
        /// where null).
        /// </summary>
        public Dictionary<string, string> Music { get; } = new Dictionary<string, string>();

        protected override void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string name = context.Request.QueryString["name"];
            string file = context.Request.QueryString["path"];
            string body;
            if (path == "/device/getprops")
                body = "<Properties><Property Name=\"DeviceName\" Value=\"Pat's Phone\"/><Property Name=\"Manufacturer\" Value=\"Pat Phones\"/><Property Name=\"SerialNumber\" Value=\"P1\"/></Properties>";
            else if (path == "/auth/login")
                body = context.Request.QueryString["password"] == Passcode ? "secret" : null;
            else if (path == "/auth/validate")
                body = context.Request.QueryString["token"] == "secret" ? "" : null;
            else if (path == "/device/getprop")
                body = name == "TotalCapacity" ? "1000" : name == "FreeCapacity" ? "400" : "";
            else if (path == "/fs/list")
            {
                StringBuilder files = new StringBuilder();
                lock (Music)
                    foreach (string song in Music.Keys)
                        files.Append("<file name=\"" + song + "\" size=\"4\" mod=\"1262304000\"/>");
                body = "<dir name=\"/\"><dir name=\"Music/\">" + files + "</dir></dir>";
            }
            else if (path == "/fs/get" && file != null && file.StartsWith("/Music/"))
                lock (Music)
                    Music.TryGetValue(file.Substring("/Music/".Length), out body);
            else if (path == "/device/ping")
                body = "<Ping/>";
            else
                body = null;
            context.Response.StatusCode = body != null ? 200 : path.StartsWith("/auth/") ? 403 : 404;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
