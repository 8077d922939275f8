using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Solbenex.Components.Device;
using Xunit;

namespace Solbenex.Components.Device.Tests
{
    /// <summary>
    /// The Wi-Fi device is a small listener on 127.0.0.1 that answers the DNTP requests as a phone
    /// holding /Music/song.mp3 would, and lets in the token "secret".
    /// </summary>
    public class DntpTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly short port;

        public DntpTests()
        {
            // DNTP ports are shorts, so a free port below 32768 is looked for.
            Random random = new Random();
            while (true)
            {
                port = (short)random.Next(20000, 32000);
                try
                {
                    listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                    listener.Start();
                    break;
                }
                catch (Exception)
                {
                    listener.Prefixes.Clear();
                }
            }
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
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
                string path = context.Request.Url.AbsolutePath;
                string name = context.Request.QueryString["name"];
                int status = 200;
                string body = "";
                if (path == "/device/getprops")
                    body = "<Properties><Property Name=\"DeviceName\" Value=\"Pat's Phone\"/><Property Name=\"Manufacturer\" Value=\"Acme\"/><Property Name=\"SerialNumber\" Value=\"A1\"/></Properties>";
                else if (path == "/auth/validate")
                    status = context.Request.QueryString["token"] == "secret" ? 200 : 403;
                else if (path == "/device/getprop")
                    body = name == "TotalCapacity" ? "1000" : name == "FreeCapacity" ? "400" : "";
                else if (path == "/fs/list")
                    body = "<dir name=\"/\"><dir name=\"Music/\"><file name=\"song.mp3\" size=\"4\" mod=\"1262304000\"/></dir></dir>";
                else if (path == "/fs/get" && context.Request.QueryString["path"] == "/Music/song.mp3")
                    body = "tune";
                else if (path == "/device/ping")
                    body = "<Ping/>";
                else
                    status = 404;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        [Fact]
        public void SignedInPhoneIsMountedAndItsFilesRead()
        {
            using (DntpDeviceManager manager = new DntpDeviceManager())
            {
                DntpDevice phone = manager.Connect(IPAddress.Loopback, port, false);
                Assert.Equal("Pat's Phone", phone.Name);

                ManualResetEvent mounted = new ManualResetEvent(false);
                phone.MountEvent += () => { if (phone.IsMounted) mounted.Set(); };
                phone.AuthToken = "secret";
                Assert.True(phone.IsAuthenticated);
                Assert.True(mounted.WaitOne(10000));

                IStorage storage = phone.GetStorages().Single();
                Assert.Equal(1000UL, storage.TotalCapacity);
                IFile song = storage.RootFolder.GetFolder("Music").GetFiles().Single();
                Assert.Equal("/Music/song.mp3", song.FullPath);
                using (StreamReader reader = new StreamReader(song.OpenRead()))
                {
                    Assert.Equal("tune", reader.ReadToEnd());
                }
            }
        }

        [Fact]
        public void WrongTokenLeavesPhoneUnmounted()
        {
            using (DntpDeviceManager manager = new DntpDeviceManager())
            {
                DntpDevice phone = manager.Connect(IPAddress.Loopback, port, false);
                phone.AuthToken = "guess";

                Assert.False(phone.IsAuthenticated);
                Assert.False(phone.IsMounted);
            }
        }
    }
}
