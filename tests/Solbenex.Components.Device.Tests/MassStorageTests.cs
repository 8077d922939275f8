/*
 * Runs the mass-storage device classes on a temporary folder. The LANVIRO_MSC_* environment
 * variables present that folder as a connected drive with a vendor and a product name. The
 * constructor builds the folder with Music/a.mp3 and notes.txt and sets the variables before
 * creating MSCDeviceManager. Dispose disposes the manager, clears the folder variable and deletes
 * the folder. Tests find the stick by its drive path, list its storage, folders and files, and
 * write, read and delete a file through IFolder and IFile.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceUtilities;
using Xunit;

namespace Solbenex.Components.Device.Tests
{
    /// <summary>
    /// A USB stick is a folder here: the folder named by LANVIRO_MSC_FOLDER is the connected
    /// removable drive the mass-storage classes find and work on.
    /// </summary>
    public class MassStorageTests : IDisposable
    {
        private readonly string folder;
        private readonly MSCDeviceManager manager;

        public MassStorageTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "msc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Music"));
            File.WriteAllText(Path.Combine(folder, "Music", "a.mp3"), "tune");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "text");
            // The variables are set before the manager is constructed, so it can find the folder
            // as a drive.
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", folder);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
            Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "Acme Stick 8GB");
            manager = new MSCDeviceManager();
        }

        public void Dispose()
        {
            manager.Dispose();
            // Only the folder variable is cleared, so the vendor and product values stay set for
            // the rest of the process.
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", null);
            Directory.Delete(folder, true);
        }

        private MSCDevice FindStick()
        {
            // Drive may end in a slash or backslash, so it is trimmed before the exact comparison.
            // Single fails if the stick is missing or listed twice.
            return manager.GetDevices().OfType<MSCDevice>().Single(d => d.Drive.TrimEnd('/', '\\') == folder);
        }

        [Fact]
        public void ConnectedStickIsFoundAndNamed()
        {
            // The program looks for devices through the aggregate over its device managers.
            AggregateDeviceManager devices = new AggregateDeviceManager(new IDeviceManager[] { manager });
            // This is the same match as FindStick, but made through the aggregate.
            MSCDevice stick = devices.GetDevices().OfType<MSCDevice>().Single(d => d.Drive.TrimEnd('/', '\\') == folder);

            // The vendor's name is taken off the front of the product.
            Assert.Equal("Acme Stick 8GB", stick.Name);
            Assert.Equal(ApplicationProtocol.Msc, stick.ApplicationProtocol);
            // Looking the stick up by ID on the manager gives back a device with the same name.
            Assert.Equal(stick.Name, manager.GetDeviceByID(stick.ID).Name);
        }

        [Fact]
        public void StoragesFoldersAndFilesAreListed()
        {
            IStorage storage = FindStick().GetStorages().Single();
            IFolder root = storage.RootFolder;

            Assert.Equal("/", root.FullPath);
            // At the root only Music is a folder and only notes.txt is a file, because a.mp3 lies
            // one level down.
            Assert.Equal(new[] { "Music" }, root.GetFolders().Select(f => f.Name).ToArray());
            Assert.Equal(new[] { "notes.txt" }, root.GetFiles().Select(f => f.Name).ToArray());
            IFile song = root.GetFolder("Music").GetFiles().Single();
            Assert.Equal("/Music/a.mp3", song.FullPath);
            // A size of 4 is the byte length of the text tune.
            Assert.Equal(4UL, song.Size);
            // Real free space varies between machines, so only the relation between the two
            // capacities is checked.
            Assert.True(storage.TotalCapacity >= storage.FreeCapacity);
        }

        [Fact]
        public void FileIsWrittenReadBackAndDeleted()
        {
            // CreateFolder makes a real Video folder inside the temporary folder.
            IFolder video = FindStick().GetStorages().Single().RootFolder.CreateFolder("Video");
            byte[] content = Encoding.UTF8.GetBytes("moving pictures");
            // CreateFile takes the length up front, the content is written through the returned
            // stream, and disposing the stream finishes the file.
            using (Stream sink = video.CreateFile("clip.mp4", content.Length, FileFormat.Mp4))
            {
                sink.Write(content, 0, content.Length);
            }

            IFile clip = video.GetFile("clip.mp4");
            using (Stream source = clip.OpenRead())
            using (MemoryStream read = new MemoryStream())
            {
                source.CopyTo(read);
                // The bytes read back equal the bytes written.
                Assert.Equal(content, read.ToArray());
            }
            Assert.Equal("/Video/clip.mp4", clip.FullPath);

            clip.Delete();
            // After Delete, GetFile returns null and the file is gone from the disk as well.
            Assert.Null(video.GetFile("clip.mp4"));
            Assert.False(File.Exists(Path.Combine(folder, "Video", "clip.mp4")));
        }
    }
}
