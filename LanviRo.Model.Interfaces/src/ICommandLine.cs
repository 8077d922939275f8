using System;


namespace LanviRo.Model.Interfaces
{
    /// <summary>
    /// Startup options parsed from the command line.
    /// </summary>
    public interface ICommandLine
    {
        /// <summary>
        /// Unique ID of a device connected to PC, a string. If this parameter LibraryModel passes
        /// an event to MainForm to switch to device mode
        /// </summary>
        String StartupDeviceId { get; }

        /// <summary>
        /// Set to true if a user had been switch to device mode
        /// and don't switch to library mode
        /// </summary>
        bool WasDeviceDisplayed
        {
            get;
            set;
        }

        /// <summary>
        /// Should include http:, podcast:, or sub: should be provided for subscribing to a podcast or station, string
        /// </summary>
        String StartupSubscription { get; }

        /// <summary>
        /// set to true if command line options is non-empty. e.g. there were options
        /// passed at start up
        /// </summary>
        bool Flag { get; }
    }
}
