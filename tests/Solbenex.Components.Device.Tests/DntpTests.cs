/*
 * Connects DntpDeviceManager to PhoneApp on the loopback address. Each test instance starts
 * PhoneApp on a random port and seeds it with one music file. One test signs in with the right
 * token and waits for the mount event, then lists the storage and reads the file. The other gives
 * a wrong token and checks that neither authentication nor mounting follows. Dispose stops the app
 * after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Solbenex.Components.Device;
using LanviRo.Tests;
using Xunit;

namespace Solbenex.Components.Device.Tests
{
    /// <summary>
    /// The Wi-Fi device is the phone app on 127.0.0.1, holding /Music/song.mp3.
    /// </summary>
    public class DntpTests : IDisposable
    {
        private readonly PhoneApp app;

        public DntpTests()
        {
            // DNTP ports are shorts, so a free port below 32768 is looked for.
            Random random = new Random();
            app = new PhoneApp(() => (short)random.Next(20000, 32000));
            // The file lands in the phone's Music folder and is seen later as /Music/song.mp3.
            app.Music["song.mp3"] = "tune";
        }

        public void Dispose()
        {
            app.Dispose();
        }

        [Fact]
        public void SignedInPhoneIsMountedAndItsFilesRead()
        {
            using (DntpDeviceManager manager = new DntpDeviceManager())
            {
                DntpDevice phone = manager.Connect(IPAddress.Loopback, (short)app.Port, false);
                // The name comes from the phone app once the connection is made.
                Assert.Equal("Pat's Phone", phone.Name);

                ManualResetEvent mounted = new ManualResetEvent(false);
                // MountEvent carries no arguments, so the handler checks IsMounted before
                // signalling.
                phone.MountEvent += () => { if (phone.IsMounted) mounted.Set(); };
                // Setting AuthToken signs in. Mounting follows on its own, which is why the test
                // waits up to ten seconds for it.
                phone.AuthToken = "secret";
                Assert.True(phone.IsAuthenticated);
                Assert.True(mounted.WaitOne(10000));

                IStorage storage = phone.GetStorages().Single();
                // The capacity is the value the phone app reports, not a real disk size.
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
                DntpDevice phone = manager.Connect(IPAddress.Loopback, (short)app.Port, false);
                // A token the app does not accept leaves IsAuthenticated false, and no mount
                // follows.
                phone.AuthToken = "guess";

                Assert.False(phone.IsAuthenticated);
                Assert.False(phone.IsMounted);
            }
        }
    }
}
