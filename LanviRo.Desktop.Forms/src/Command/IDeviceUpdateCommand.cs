using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Reloads a device from the device model; UpdatedDevice holds it once the command has
    /// completed.
    /// </summary>
    public interface IDeviceUpdateCommand : ICancelableCommand
    {
        IDevice Device { get; set; }

        IDevice UpdatedDevice { get; }
    }
}
