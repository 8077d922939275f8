using System;
using System.IO;
using System.Linq;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using Solbenex.Repository.Tests;

namespace Solbenex.SyncEngine.Tests
{
    /// <summary>
    /// A library over a music folder (TestLibrary) and a USB music player (TestStick), in the test
    /// run's temp folder (TestEnvironment, whose settings make the tests run one at a time), and
    /// the folder the sync databases are kept in.
    /// </summary>
    internal sealed class SyncSetup : IDisposable
    {
        private readonly TestLibrary library = new TestLibrary();
        private readonly TestStick stick = new TestStick();

        public SyncSetup()
        {
            DatabaseFolder = TestEnvironment.NewFolder("sync");
            Library = library.Open(false);
        }

        public string MusicFolder { get { return library.MusicFolder; } }
        public string StickFolder { get { return stick.Folder; } }
        public string DatabaseFolder { get; private set; }
        public PersistentLibraryRepository Library { get; private set; }
        public ProxyMediaRepository Device { get; private set; }

        /// <summary>
        /// Writes a short MP3 with tags into the music folder and adds it to the library.
        /// </summary>
        public IMedia AddSong(string name, string title)
        {
            string path = library.WriteMp3(name, title, "band", "record");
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
            Device = stick.Open();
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
            stick.Dispose();
            library.Dispose();
        }
    }
}
