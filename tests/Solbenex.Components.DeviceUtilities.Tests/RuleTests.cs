using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using LanviRo.Tests;
using Xunit;

namespace Solbenex.Components.DeviceUtilities.Tests
{
    public class DevicePathTests : IDisposable
    {
        private readonly Stick stick = new Stick();

        public void Dispose()
        {
            stick.Dispose();
        }

        [Fact]
        public void PathWithASlashIsSplitOnlyOnSlashes()
        {
            Assert.Equal(new[] { "a", "b\\c" }, DevicePath.GetPathComponents("a/b\\c"));
            Assert.Equal(new[] { "a", "b" }, DevicePath.GetPathComponents("a\\b"));
        }

        [Fact]
        public void FoldersAreCreatedFoundAndDeletedAlongAPath()
        {
            IFolder created = DevicePath.CreateFolder(stick.Root, "Music/Artist/Album");
            File.WriteAllText(Path.Combine(stick.Folder, "Music", "Artist", "Album", "t.mp3"), "x");

            Assert.Equal("Album", created.Name);
            // Empty components from doubled or leading separators are skipped.
            Assert.True(DevicePath.FolderExists(stick.Root, "/Music//Artist"));
            Assert.True(DevicePath.FileExists(stick.Root, "Music/Artist/Album/t.mp3"));
            Assert.Null(DevicePath.GetFolder(stick.Root, "Music/None/Album"));

            DevicePath.DeleteFolder(DevicePath.GetFolder(stick.Root, "Music"));

            Assert.False(Directory.Exists(Path.Combine(stick.Folder, "Music")));
        }
    }

    public class StorageUtilityTests
    {
        [Fact]
        public void LargestAndSmallestStorageArePickedByTotalCapacity()
        {
            FakeDevice device = new FakeDevice(true, 8, 32, 32, 2);

            Assert.Same(device.Storages[1], StorageUtility.FindLargestStorage(device));
            Assert.Same(device.Storages[3], StorageUtility.FindSmallestStorage(device));
        }

        [Fact]
        public void UnmountedDeviceHasNoStorageToPick()
        {
            FakeDevice device = new FakeDevice(false, 8);

            Assert.Null(StorageUtility.FindLargestStorage(device));
            Assert.Null(StorageUtility.FindSmallestStorage(device));
        }

        /// <summary>
        /// A device with storages of the given capacities; only what StorageUtility reads.
        /// </summary>
        private sealed class FakeDevice : IPortableDevice
        {
            public readonly List<IStorage> Storages = new List<IStorage>();
            private readonly bool mounted;

            public FakeDevice(bool mounted, params ulong[] capacities)
            {
                this.mounted = mounted;
                foreach (ulong capacity in capacities)
                    Storages.Add(new FakeStorage(this, capacity));
            }

            public bool IsMounted { get { return mounted; } }
            public IEnumerable<IStorage> GetStorages() { return Storages; }

            public string ID { get { throw new NotSupportedException(); } }
            public string Name { get { throw new NotSupportedException(); } }
            public string Vendor { get { throw new NotSupportedException(); } }
            public string Product { get { throw new NotSupportedException(); } }
            public string SerialNumber { get { throw new NotSupportedException(); } }
            public string OperatingSystemName { get { throw new NotSupportedException(); } }
            public string OperatingSystemVersion { get { throw new NotSupportedException(); } }
            public NameValueCollection Properties { get { throw new NotSupportedException(); } }
            public Image Icon { get { throw new NotSupportedException(); } }
            public UsbInfo UsbInfo { get { throw new NotSupportedException(); } }
            public PhysicalProtocol PhysicalProtocol { get { throw new NotSupportedException(); } }
            public ApplicationProtocol ApplicationProtocol { get { throw new NotSupportedException(); } }
            public event MountDelegate MountEvent { add { } remove { } }
            public bool SupportsFullPaths { get { throw new NotSupportedException(); } }
            public IFile GetFile(string fullPath) { throw new NotSupportedException(); }
            public IFolder GetFolder(string fullPath) { throw new NotSupportedException(); }
            public IEnumerable<DecoderCapabilites> GetDecoderCapabilities() { throw new NotSupportedException(); }
            public bool SupportsPlaylists { get { throw new NotSupportedException(); } }
            public bool SupportsM3UPlaylist { get { throw new NotSupportedException(); } }
            public IDisposable BeginOperation() { throw new NotSupportedException(); }
            public void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation) { throw new NotSupportedException(); }
        }

        private sealed class FakeStorage : IStorage
        {
            public FakeStorage(IPortableDevice device, ulong capacity)
            {
                Device = device;
                TotalCapacity = capacity;
            }

            public IPortableDevice Device { get; private set; }
            public ulong TotalCapacity { get; private set; }
            public string ID { get { return null; } }
            public string Name { get { return null; } }
            public ulong FreeCapacity { get { return 0; } }
            public IFolder RootFolder { get { return null; } }
        }
    }
}
