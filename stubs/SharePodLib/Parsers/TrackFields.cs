// Stand-in for SharePodLib: the field types of an iPod track (file size, timestamps, play length).
using System;

namespace SharePodLib.Parsers.iTunesDB
{
    public struct IPodFileSize
    {
        private readonly ulong byteCount;

        public IPodFileSize(ulong byteCount)
        {
            this.byteCount = byteCount;
        }

        public ulong ByteCount
        {
            get { return byteCount; }
        }
    }

    public struct IPodDateTime
    {
        private readonly DateTime dateTime;

        public IPodDateTime(DateTime dateTime)
        {
            this.dateTime = dateTime;
        }

        public DateTime DateTime
        {
            get { return dateTime; }
        }
    }

    public struct IPodTrackLength
    {
        private readonly uint milliSeconds;

        public IPodTrackLength(uint milliSeconds)
        {
            this.milliSeconds = milliSeconds;
        }

        public uint MilliSeconds
        {
            get { return milliSeconds; }
        }
    }
}
