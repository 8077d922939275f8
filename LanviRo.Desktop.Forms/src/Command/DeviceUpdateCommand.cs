/*
 * Reloads one device by its Id through the injected IDeviceModel and exposes the result as
 * UpdatedDevice; Device must be set before execution because ExecuteCommand reads Device.Id
 * without a null check.
 */
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using Ninject.Core;

namespace LanviRo.Desktop.Command
{
    internal class DeviceUpdateCommand : CancelableCommandBase, IDeviceUpdateCommand
    {
        private readonly IDeviceModel deviceModel;

        [Inject]
        public DeviceUpdateCommand(IDeviceModel deviceModel)
        {
            this.deviceModel = deviceModel;
        }

        #region IDeviceUpdateCommand Members
        public IDevice Device { get; set; }
        public IDevice UpdatedDevice { get; private set; }
        #endregion

        protected override void ExecuteCommand()
        {
            UpdatedDevice = deviceModel.ReloadDevice(Device.Id);
        }
    }
}
