using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Tests;
using Xunit;

// The program's data folders and the stick's folder are process-wide, so the tests run one at a
// time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solbenex.SyncEngine.Tests
{
    /// <summary>
    /// A library over a music folder and a USB music player (a folder the mass-storage classes find
    /// as a removable drive, LANVIRO_MSC_FOLDER, which takes the shipped generic device profile:
    /// music under "music/artist/album"), all in a temp folder, and the folder the sync databases
    /// are kept in.
    /// </summary>
    internal sealed class SyncSetup : IDisposable, IPLChangeListener, ILoadingStatus
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N"));
        private MediaRepositoryManager manager;

        static SyncSetup()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            AppDomain.CurrentDomain.ProcessExit += delegate
            {
                try
                {
                    Directory.Delete(Root, true);
                }
                catch (Exception)
                {
                    // Files still held by background threads stay behind.
                }
            };
        }

        public SyncSetup()
        {
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            MusicFolder = Path.Combine(folder, "music");
            StickFolder = Path.Combine(folder, "stick");
            DatabaseFolder = Path.Combine(folder, "sync");
            Directory.CreateDirectory(MusicFolder);
            Directory.CreateDirectory(StickFolder);
            Directory.CreateDirectory(DatabaseFolder);

            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", StickFolder);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
            Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "Acme Player");

            Library = new PersistentLibraryRepository("user-" + Guid.NewGuid().ToString("N"), this, this,
                new PLRepositoryCreateInfo { MusicPath = MusicFolder }, new UpgradeDbController());
        }

        public string MusicFolder { get; private set; }
        public string StickFolder { get; private set; }
        public string DatabaseFolder { get; private set; }
        public PersistentLibraryRepository Library { get; private set; }
        public ProxyMediaRepository Device { get; private set; }

        /// <summary>
        /// Writes a short MP3 with tags into the music folder and adds it to the library.
        /// </summary>
        public IMedia AddSong(string name, string title)
        {
            string path = TestHelpers.WriteMp3(MusicFolder, name, title, "band", "record");
            return Library.AddFiles(new[] { path }, null).Single();
        }

        /// <summary>
        /// Writes a new title into a song's file, as a tag editor does, and has the library read it.
        /// </summary>
        public void Retag(IMedia song, string title)
        {
            string path = Path.Combine(MusicFolder, song.FileName);
            using (TagLib.File file = TagLib.File.Create(path))
            {
                file.Tag.Title = title;
                file.Save();
            }
            // A later write than the one the first sync saw, even within the same second.
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(1));
            song.Metadata.Title = title;
            Library.Update(song, true);
        }

        /// <summary>
        /// Announces the connected devices and keeps the stick's repository, as the program shows
        /// it: through the proxy that keeps the device database.
        /// </summary>
        public ProxyMediaRepository OpenDevice()
        {
            manager = new MediaRepositoryManager(true, false, false, false);
            List<IMediaRepository> arrived = new List<IMediaRepository>();
            manager.ArrivedEvent += arrived.Add;
            manager.AnnounceConnectedRepositories();
            Device = arrived.OfType<ProxyMediaRepository>().Single(repository => repository.Name == "Generic device");
            return Device;
        }

        /// <summary>
        /// A synchronizer of the whole library (its media and playlists) with the stick.
        /// </summary>
        public Synchronizer CreateSynchronizer()
        {
            SyncSourceSet source = new SyncSourceSet { IsEntireLibrary = true };
            source.Add(Library.Media);
            foreach (IPlaylist playlist in Library.Playlists)
                source.Add(playlist);
            return new Synchronizer(Library, Device, source, DatabaseFolder, false, false);
        }

        public string[] StickFiles(string pattern)
        {
            return Directory.GetFiles(StickFolder, pattern, SearchOption.AllDirectories)
                .Select(path => path.Substring(StickFolder.Length + 1).Replace('\\', '/'))
                .OrderBy(path => path)
                .ToArray();
        }

        public void Dispose()
        {
            if (manager != null)
                manager.Dispose();
            Library.Dispose();
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", null);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", null);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", null);
        }

        void IPLChangeListener.CreatedMedia(IMedia media) { }
        void IPLChangeListener.UpdatedMedia(IMedia media) { }
        void IPLChangeListener.DeletedMedia(IMedia media) { }
        void IPLChangeListener.CreatedPlaylist(IPlaylist playlist) { }
        void IPLChangeListener.UpdatedPlaylist(IPlaylist playlist) { }
        void IPLChangeListener.DeletedPlaylist(IPlaylist playlist) { }
        void IPLChangeListener.CreatedImportInfo(IImportInfo importInfo) { }
        void IPLChangeListener.UpdatedImportInfo(IImportInfo importInfo) { }
        void IPLChangeListener.DeletedImportInfo(IImportInfo importInfo) { }
        void IPLChangeListener.CreatedAlbum(IAlbum album) { }
        void IPLChangeListener.DeletedAlbum(IAlbum album) { }
        void IPLChangeListener.Error(Exception e) { throw e; }
        void ILoadingStatus.LoadingStatus(LoadingState state, string item, int percent, LibraryStatistics stats) { }
    }
}
