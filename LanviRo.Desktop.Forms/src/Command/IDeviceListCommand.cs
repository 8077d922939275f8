using System.Collections.Generic;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Lists the connected devices of the device model; Devices holds them once the command has
    /// completed.
    /// </summary>
    public interface IDeviceListCommand : ICancelableCommand
    {
        IDeviceModel DeviceModel { get; set; }

        IEnumerable<IDevice> Devices { get; set; }
    }
}
