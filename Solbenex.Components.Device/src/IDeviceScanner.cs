using System;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A device manager that can search for devices on request.
    /// </summary>
    public interface IDeviceScanner
    {
        void Start();
        void Stop();
        event EventHandler Started;
        event EventHandler Stopped;
        /// <summary>
        /// Percent of the search done, 0 to 100.
        /// </summary>
        event ProgressDelegate Progress;
    }
}
