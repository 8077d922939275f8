using System;

namespace Solbenex.Repository
{
    /// <summary>
    /// Provides the data needed for creating a repository from PersistentLibrary
    /// </summary>
    [Serializable]
    public class PLRepositoryCreateInfo
    {
        /// <summary>
        /// full videos path on disk
        /// </summary>
        public string VideosPath { get; set; }

        /// <summary>
        /// full images path on disk
        /// </summary>
        public string ImagesPath { get; set; }

        /// <summary>
        /// full music path on disk
        /// </summary>
        public string MusicPath { get; set; }

        /// <summary>
        /// importer iTunes
        /// </summary>
        public bool ScanITunes { get; set; }

        /// <summary>
        /// import playlists from iTunes
        /// </summary>
        public bool RefreshITunesPlaylists { get; set; }

        /// <summary>
        /// importer WMP
        /// </summary>
        public bool ScanWmp { get; set; }

        /// <summary>
        /// import WMP playlists from Windows Media Player
        /// </summary>
        public bool RefreshWMPPlaylists { get; set; }
    }
}
