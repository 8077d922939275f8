using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceAdapters;
using Xunit;
using AdapterAudioEncoding = Solbenex.Components.DeviceAdapters.AudioEncoding;
using AdapterFileFormat = Solbenex.Components.DeviceAdapters.FileFormat;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// The AirSync app of a phone: a listener on 127.0.0.1 at the app's port that answers the DNTP
    /// requests and signs in the passcode "1234" with the token "secret"; the shipped Wi-Fi phone
    /// profile takes it. The adapters folder also holds a brand-wide profile for "Acme" phones.
    /// </summary>
    public sealed class PhoneApp : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public PhoneApp()
        {
            WriteBrandAdapter();
            // The port is the app's own; another test process may hold it for a while.
            listener.Prefixes.Add("http://127.0.0.1:" + DntpDeviceManager.DefaultPort + "/");
            Assert.True(DesktopFixture.WaitFor(() =>
            {
                try
                {
                    listener.Start();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }, 180000), "the phone's port stays taken");
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A brand-wide phone profile (no identifiers, so only a user's choice binds it).
        /// </summary>
        private static void WriteBrandAdapter()
        {
            AudioEncodeProfile mp3 = new AudioEncodeProfile
            {
                Id = "mp3",
                FileFormat = AdapterFileFormat.Mpg,
                AudioSettings = new AudioEncodeSettings { Encoding = AdapterAudioEncoding.Mp3, Bitrate = new Bitrate { Default = 128000 } },
            };
            AdapterSerializer.Serialize(Path.Combine(CommonFunctions.GetAdaptersPath(), "acmephones.xml"), new Adapter
            {
                Guid = "7c1d2e3f-4a5b-4c6d-8e9f-0a1b2c3d4e5f",
                Name = "Acme phone",
                Brand = "Acme",
                IsClass = true,
                Type = DeviceType.Phone,
                Identifiers = new Identifier[0],
                MusicFolder = new MusicFolder { Value = "Music" },
                ImageFolder = new ImageFolder { Value = "Pictures" },
                VideoFolder = new MediaFolder { Value = "Video" },
                SearchWhitelist = new string[0],
                SearchBlacklist = new string[0],
                EncodeProfiles = new EncodeProfile[] { mp3 },
                DefaultAudioEncodeProfile = mp3.Id,
                AudioDecoders = new[] { new AudioDecoder { FileFormats = new[] { AdapterFileFormat.Mpg }, Audio = new AudioCapabilities { Encodings = new[] { AdapterAudioEncoding.Mp3 } } } },
            });
        }

        private void Serve()
        {
            string passcode = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes("1234")));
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
                string path = context.Request.Url.AbsolutePath;
                string name = context.Request.QueryString["name"];
                string body;
                if (path == "/device/getprops")
                    body = "<Properties><Property Name=\"DeviceName\" Value=\"Pat's Phone\"/><Property Name=\"Manufacturer\" Value=\"Pat Phones\"/><Property Name=\"SerialNumber\" Value=\"P2\"/></Properties>";
                else if (path == "/auth/login")
                    body = context.Request.QueryString["password"] == passcode ? "secret" : null;
                else if (path == "/auth/validate")
                    body = context.Request.QueryString["token"] == "secret" ? "" : null;
                else if (path == "/device/getprop")
                    body = name == "TotalCapacity" ? "1000" : name == "FreeCapacity" ? "400" : "";
                else if (path == "/fs/list")
                    body = "<dir name=\"/\"><dir name=\"Music/\"></dir></dir>";
                else if (path == "/device/ping")
                    body = "<Ping/>";
                else
                    body = null;
                context.Response.StatusCode = body != null ? 200 : path.StartsWith("/auth/") ? 403 : 404;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            File.Delete(Path.Combine(CommonFunctions.GetAdaptersPath(), "acmephones.xml"));
            listener.Close();
        }
    }
}
