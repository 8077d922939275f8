// Stands in for the DirectShow constants that DirectShowLib declares (not served on NuGet): the values the
// code names, as the Windows SDK defines them.
using System;

namespace DirectShowLib
{
    public enum EventCode
    {
        Complete = 0x01,
        FullScreenLost = 0x12
    }

    public enum OABool
    {
        False = 0,
        True = -1
    }

    [Flags]
    public enum WindowStyle
    {
        ClipChildren = 0x02000000,
        ClipSiblings = 0x04000000,
        Child = 0x40000000
    }

    public enum PinDirection
    {
        Input = 0,
        Output = 1
    }

    [Flags]
    public enum AMSeekingSeekingCapabilities
    {
        None = 0,
        CanSeekAbsolute = 0x001,
        CanGetDuration = 0x100
    }

    [Flags]
    public enum AMSeekingSeekingFlags
    {
        NoPositioning = 0,
        AbsolutePositioning = 1
    }

    public static class TimeFormat
    {
        /// <summary>
        /// Reference time: 100-nanosecond units.
        /// </summary>
        public static readonly Guid MediaTime = new Guid(0x7b785574, 0x8c82, 0x11cf, 0xbc, 0x0c, 0x00, 0xaa, 0x00, 0xac, 0x74, 0xf6);
    }
}
