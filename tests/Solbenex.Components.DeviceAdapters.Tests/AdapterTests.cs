/*
 * Tests device adapters against a temporary Stick and a scratch folder. It saves a binding on the
 * device and in the registry file, reads it back and deletes it, and round-trips an adapter
 * profile through AdapterSerializer. It also checks that a file without an XML declaration is
 * rejected, and that adapters in the adapters folder are matched to the stick by their
 * manufacturer pattern. xUnit makes a new instance for each test, so each test gets its own stick
 * and folder, and Dispose removes both. Profile builds the adapter that the serializer tests
 * write.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Solbenex.Components.Common;
using LanviRo.Tests;
using Xunit;

namespace Solbenex.Components.DeviceAdapters.Tests
{
    public class AdapterTests : IDisposable
    {
        private readonly Stick stick = new Stick();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "adapters-" + Guid.NewGuid().ToString("N"));

        public AdapterTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            stick.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AdapterBindingIsSavedOnTheDeviceAndReadBack()
        {
            string deviceGuid = Guid.NewGuid().ToString();
            AdapterBinding binding = new AdapterBinding("abe6aa53-1e79-480c-9e75-335ea590239d", true) { AudioEncodeProfile = "mp3" };
            // Only the linked folder path is used here: it places the second record under Music on
            // the stick.
            Adapter adapter = new Adapter { LinkedAdapter = new LinkedAdapter { FolderPath = "Music" } };

            AdapterPersistence.Save(binding, adapter.LinkedAdapter, stick.Device, deviceGuid);

            // One record at the media root, a second in the linked folder, and the registry file.
            Assert.True(File.Exists(Path.Combine(stick.Folder, ".lanviRo", "adapterguid")));
            Assert.True(File.Exists(Path.Combine(stick.Folder, "Music", ".lanviRo", "adapterguid")));
            // The registry file lies in the user's desktop app-data folder, outside the stick and
            // the scratch folder, so Dispose leaves it in place.
            Assert.Contains(deviceGuid, File.ReadAllText(Path.Combine(CommonFunctions.GetUserDesktopAppDataPath(), "adapter bindings.xml")));

            // The record on the device wins over the registry's entry and replaces it.
            AdapterRegistry.Instance.SetBinding(deviceGuid, new AdapterBinding("other", false));
            AdapterBinding readBack = AdapterPersistence.Get(stick.Device, deviceGuid);
            Assert.Equal(binding, readBack);
            // NotSame shows that Get returned an object other than the one that was saved, even
            // though the two are equal.
            Assert.NotSame(binding, readBack);
            Assert.Equal(binding, AdapterRegistry.Instance.GetBinding(deviceGuid));

            AdapterPersistence.Delete(adapter, stick.Device, deviceGuid);

            Assert.False(AdapterPersistence.HasAdapterBinding(stick.Device, deviceGuid));
            // The linked folder's record is gone, and HasAdapterBinding reports no binding; the
            // root record file itself is not checked.
            Assert.False(File.Exists(Path.Combine(stick.Folder, "Music", ".lanviRo", "adapterguid")));
        }

        [Fact]
        public void DeviceProfileIsSavedAndReadBack()
        {
            string path = Path.Combine(folder, "player.xml");
            AdapterSerializer.Serialize(path, Profile("Acme Player", "Acm"));

            Adapter adapter = AdapterSerializer.Deserialize(path);

            Assert.Equal("Acme Player", adapter.Name);
            Assert.Equal(DeviceType.MediaPlayer, adapter.Type);
            Assert.Equal(Protocol.Msc, adapter.Identifiers.Single().Protocol);
            Assert.Equal(MusicSubfolder.ArtistAlbum, adapter.MusicFolder.MusicSubfolder);
            AudioEncodeProfile mp3 = Assert.IsType<AudioEncodeProfile>(adapter.EncodeProfiles.Single());
            Assert.Equal(128000u, mp3.AudioSettings.Bitrate.Default);
            // A missing file gives null rather than an exception.
            Assert.Null(AdapterSerializer.Deserialize(Path.Combine(folder, "missing.xml")));
        }

        [Fact]
        public void FileWithoutXmlDeclarationIsTakenAsEncrypted()
        {
            string path = Path.Combine(folder, "vendor.xml");
            // The leading spaces and the missing XML declaration make Deserialize treat the
            // content as encrypted.
            File.WriteAllText(path, "  <Adapter><Name>x</Name></Adapter>");

            // The vendor's key is not part of this build, so such a file cannot be read.
            Assert.Throws<CryptographicException>(() => AdapterSerializer.Deserialize(path));
        }

        [Fact]
        public void AdapterSetMatchesTheDeviceByItsIdentifiers()
        {
            string adapters = CommonFunctions.GetAdaptersPath();
            // The adapters folder is emptied first so that only the two profiles written below are
            // loaded, which the count of 2 relies on; the two files remain after the test.
            if (Directory.Exists(adapters))
                Directory.Delete(adapters, true);
            Directory.CreateDirectory(adapters);
            AdapterSerializer.Serialize(Path.Combine(adapters, "acme.xml"), Profile("Acme Player", "Acm"));
            // "^Zeta$" matches only a manufacturer that is exactly "Zeta", so the Acme stick must
            // not match it.
            AdapterSerializer.Serialize(Path.Combine(adapters, "zeta.xml"), Profile("Zeta Phone", "^Zeta$"));

            IAdapterSet adapterSet = LocalAdapterSet.Instance;
            // Reload reads the folder again, so the shared instance sees the two files just
            // written.
            adapterSet.Reload();

            // The manufacturer pattern is unanchored, so "Acm" matches the vendor "Acme".
            Assert.Equal(new[] { "Acme Player" }, adapterSet.GetCompatibleAdapters(stick.Device).Select(a => a.Name).ToArray());
            Assert.Equal(2, adapterSet.Adapters.Count);
            // An unknown guid gives null.
            Assert.Null(adapterSet.Get(Guid.NewGuid().ToString()));
        }

        /// <summary>
        /// Builds an MSC media player adapter with a fresh guid, one identifier and one MP3
        /// profile, which is also its default. ProtocolSpecified and MusicSubfolderSpecified are
        /// set next to their values so that the serializer writes those optional values.
        /// </summary>
        private static Adapter Profile(string name, string manufacturerPattern)
        {
            AudioEncodeProfile mp3 = new AudioEncodeProfile
            {
                Id = "mp3",
                FileFormat = FileFormat.Mpg,
                AudioSettings = new AudioEncodeSettings { Encoding = AudioEncoding.Mp3, Bitrate = new Bitrate { Default = 128000 } },
            };
            return new Adapter
            {
                Guid = Guid.NewGuid().ToString(),
                Name = name,
                Type = DeviceType.MediaPlayer,
                Identifiers = new[] { new Identifier { Manufacturer = manufacturerPattern, Protocol = Protocol.Msc, ProtocolSpecified = true } },
                MusicFolder = new MusicFolder { Value = "Music", MusicSubfolder = MusicSubfolder.ArtistAlbum, MusicSubfolderSpecified = true },
                EncodeProfiles = new EncodeProfile[] { mp3 },
                DefaultAudioEncodeProfile = mp3.Id,
            };
        }
    }
}
