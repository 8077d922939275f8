// Stand-in for SharePodLib: an iPod and its database, found by drive or among the connected
// devices. Reading an iPod database is not possible here, so no iPod is ever found: the list of
// connected iPods is empty and a lookup by drive fails with a ParseException.
using System;
using System.Collections.Generic;
using SharePodLib.Exceptions;
using SharePodLib.IPodDevice.FileSystems;
using SharePodLib.Parsers.iTunesDB;
using SharePodLib.Parsers.SysInfo;

namespace SharePodLib
{
    /// <summary>How much of the iPod database is read when an iPod is opened.</summary>
    public enum IPodLoadAction
    {
        None,
        NoLoad
    }

    public class IPod
    {
        private readonly string driveLetter;
        private readonly DeviceFileSystem fileSystem;
        private readonly IPodDeviceInfo deviceInfo;
        private readonly TrackList tracks;
        private readonly PlaylistList playlists;

        internal IPod(string driveLetter, DeviceFileSystem fileSystem, IPodDeviceInfo deviceInfo)
        {
            this.driveLetter = driveLetter;
            this.fileSystem = fileSystem;
            this.deviceInfo = deviceInfo;
            tracks = new TrackList();
            playlists = new PlaylistList(tracks);
        }

        /// <summary>Every iPod connected to the computer. None can be found here.</summary>
        public static List<IPod> GetAllConnectedIPods(IPodLoadAction loadAction)
        {
            return new List<IPod>();
        }

        /// <summary>The iPod mounted at the given drive; fails when no iPod database can be read there.</summary>
        public static IPod GetiPodByDrive(string drive, IPodLoadAction loadAction)
        {
            throw new ParseException("No iPod database can be read on drive " + drive + ".");
        }

        /// <summary>Drive root of the iPod, or "/" for a device without a drive.</summary>
        public string DriveLetter
        {
            get { return driveLetter; }
        }

        public DeviceFileSystem FileSystem
        {
            get { return fileSystem; }
        }

        public IPodDeviceInfo DeviceInfo
        {
            get { return deviceInfo; }
        }

        public TrackList Tracks
        {
            get { return tracks; }
        }

        public PlaylistList Playlists
        {
            get { return playlists; }
        }

        /// <summary>Whether changes can be saved to the iPod database; this stand-in cannot write one.</summary>
        public bool IsWritable
        {
            get { return false; }
        }

        /// <summary>Writes the track and playlist changes to the iPod database.</summary>
        public void SaveChanges()
        {
            throw new NotSupportedException("The iPod database cannot be written.");
        }
    }
}
