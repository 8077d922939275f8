/*
 * Tests the record storages kept on a mass-storage device, with a new temporary Stick for each
 * test. It covers the caching store's set, list, get and delete, the move from the old folder
 * name, stores rooted in a subfolder, the hidden-volume marker, the limited store that keeps
 * nothing, and the device guid kept as a record.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Solbenex.Components.Device;
using LanviRo.Tests;
using Xunit;

namespace Solbenex.Components.DeviceUtilities.Tests
{
    public class RecordStorageTests : IDisposable
    {
        private readonly Stick stick = new Stick();

        public void Dispose()
        {
            stick.Dispose();
        }

        /// <summary>
        /// Reads a record stream to its end as text and disposes the stream.
        /// </summary>
        private static string ReadAll(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void CachingStorageKeepsAndReturnsRecords()
        {
            // A null folder path puts the store at the root of the stick.
            CachingDeviceRecordStorage storage = new CachingDeviceRecordStorage(stick.Device, null);

            storage.Set("settings", new MemoryStream(Encoding.UTF8.GetBytes("volume=7")), null);

            // A mass-storage stick keeps its records in the hidden ".lanviRo" folder.
            Assert.Equal("volume=7", File.ReadAllText(Path.Combine(stick.Folder, ".lanviRo", "settings")));
            Assert.True(storage.Exists("settings"));
            Assert.Equal(new[] { "settings" }, storage.Keys.ToArray());
            Assert.Equal("volume=7", ReadAll(storage.Get("settings")));

            // After Delete, Get gives null rather than throwing.
            storage.Delete("settings");
            Assert.False(storage.Exists("settings"));
            Assert.Null(storage.Get("settings"));
        }

        [Fact]
        public void RecordsOfTheOldFolderNameAreKeptUnderTheNewName()
        {
            Directory.CreateDirectory(Path.Combine(stick.Folder, "lanviRoRS"));
            File.WriteAllText(Path.Combine(stick.Folder, "lanviRoRS", "dtguid"), "old");

            // Building the store is enough to move the old folder's records into ".lanviRo": no
            // other call comes before the asserts.
            DeviceRecordStorage storage = new DeviceRecordStorage(stick.Device, null);

            Assert.False(Directory.Exists(Path.Combine(stick.Folder, "lanviRoRS")));
            Assert.Equal("old", ReadAll(storage.Get("dtguid")));
        }

        [Fact]
        public void StoreInAFolderPathLivesBelowThatFolder()
        {
            // With a folder path, the store's ".lanviRo" folder lies under that folder.
            DeviceRecordStorage storage = new DeviceRecordStorage(stick.Device, "Music");

            storage.Set("adapter", new MemoryStream(Encoding.UTF8.GetBytes("x")), null);

            Assert.True(File.Exists(Path.Combine(stick.Folder, "Music", ".lanviRo", "adapter")));
            // A store at the root does not see the records of the Music store.
            Assert.False(new DeviceRecordStorage(stick.Device, null).Exists("adapter"));
        }

        [Fact]
        public void HiddenMarkerHidesTheVolume()
        {
            DeviceRecordStorage storage = new DeviceRecordStorage(stick.Device, null);
            Assert.False(storage.IsHidden);

            // An empty record named "hiddenVolume" is enough to make IsHidden true.
            storage.Set("hiddenVolume", new MemoryStream(new byte[0]), null);

            Assert.True(storage.IsHidden);
        }

        [Fact]
        public void LimitedStorageKeepsNothing()
        {
            // The limited store accepts Set but keeps nothing, and it does not even create
            // ".lanviRo" on the stick.
            DeviceRecordStorage limited = new DeviceRecordStorage(stick.Device, null).GetLimitedRecordStorage();

            limited.Set("settings", new MemoryStream(Encoding.UTF8.GetBytes("volume=7")), null);

            Assert.IsType<LimitedRecordStorage>(limited);
            Assert.False(limited.Exists("settings"));
            Assert.Null(limited.Get("settings"));
            Assert.Empty(limited.Keys);
            Assert.False(limited.IsAvailable);
            Assert.False(Directory.Exists(Path.Combine(stick.Folder, ".lanviRo")));
        }

        [Fact]
        public void DeviceGuidIsStoredOnTheDeviceAndReused()
        {
            // The first call writes the guid in the "dtguid" record, and the second call gives the
            // same guid back.
            string guid = Identifiers.Guid(stick.Device);

            Assert.True(File.Exists(Path.Combine(stick.Folder, ".lanviRo", "dtguid")));
            Assert.Equal(guid, Identifiers.Guid(stick.Device));
        }
    }
}
