/*
 * Runs the version-one adapter updater over a folder of old DeviceRepository files and writes into
 * an empty folder. It then checks the converted phone adapter and the list of files that failed.
 * Each test gets fresh v1 and v2 temp folders, which Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Solbenex.Components.DeviceAdapters.Tests
{
    public class AdapterUpdaterTests : IDisposable
    {
        private readonly string v1 = Path.Combine(Path.GetTempPath(), "v1-" + Guid.NewGuid().ToString("N"));
        private readonly string v2 = Path.Combine(Path.GetTempPath(), "v2-" + Guid.NewGuid().ToString("N"));

        public AdapterUpdaterTests()
        {
            Directory.CreateDirectory(v1);
            Directory.CreateDirectory(v2);
        }

        public void Dispose()
        {
            Directory.Delete(v1, true);
            Directory.Delete(v2, true);
        }

        [Fact]
        public void OldDeclarationsBecomeAdaptersAndBadFilesAreReported()
        {
            // The asserts below show how each part is carried over: the hex after VID_ and PID_ in
            // deviceID becomes the USB ids, type='phone' becomes DeviceType.Phone,
            // capitalization='Upper' becomes Capitalization.Upper, and BrowseFolder becomes the
            // search whitelist.
            File.WriteAllText(Path.Combine(v1, "phone.xml"),
                "<DeviceRepository><Device type='phone'>" +
                "<Identifier manufacturer='Acme' deviceID='USB\\VID_045E&amp;PID_0713\\1' protocol='Mtp'/>" +
                "<AudioEncodeProfile fileFormat='Mp4'><Audio encoding='Aac' bitrate='128000' channels='Stereo'/></AudioEncodeProfile>" +
                "<MusicFolder path='Music' subfolderStructure='' capitalization='Upper'/>" +
                "<BrowseFolder>Music</BrowseFolder>" +
                "</Device></DeviceRepository>");
            // An audio profile without a file format cannot be converted.
            File.WriteAllText(Path.Combine(v1, "bad.xml"),
                "<DeviceRepository><Device><AudioEncodeProfile><Audio encoding='Mp3' bitrate='128000'/></AudioEncodeProfile></Device></DeviceRepository>");

            // Update returns the paths of the files it could not convert. phone.xml is not among
            // them and is written under the same name in v2.
            Assert.Equal(new[] { Path.Combine(v1, "bad.xml") }, AdapterUpdaterV1.Update(v1, v2).ToArray());

            Adapter adapter = AdapterSerializer.Deserialize(Path.Combine(v2, "phone.xml"));
            Assert.Equal(DeviceType.Phone, adapter.Type);
            Identifier identifier = adapter.Identifiers.Single();
            Assert.Equal("045E", identifier.UsbVid);
            Assert.Equal("0713", identifier.UsbPid);
            Assert.Equal(Protocol.Mtp, identifier.Protocol);
            AudioEncodeProfile profile = Assert.IsType<AudioEncodeProfile>(adapter.EncodeProfiles.Single());
            // The only profile becomes the adapter's default audio profile.
            Assert.Equal(adapter.DefaultAudioEncodeProfile, profile.Id);
            Assert.Equal(FileFormat.Mp4, profile.FileFormat);
            Assert.Equal(Capitalization.Upper, adapter.MusicFolder.Capitalization);
            Assert.Equal(new[] { "Music" }, adapter.SearchWhitelist);
        }
    }
}
