/*
 * Event data carrying the device an IDeviceModel device event refers to, read-only after
 * construction.
 */
using System;

namespace LanviRo.Model.Interfaces
{
    public class DeviceEventArgs : EventArgs
    {
        public IDevice Device { get; private set; }

        public DeviceEventArgs(IDevice device)
        {
            Device = device;
        }
    }
}
