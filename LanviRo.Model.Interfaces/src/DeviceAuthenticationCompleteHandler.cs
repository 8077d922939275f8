/*
 * Callback passed to IDevice.Authenticate, receiving the device and an exception value.
 */
using System;

namespace LanviRo.Model.Interfaces
{
  public delegate void DeviceAuthenticationCompleteHandler(IDevice device, Exception error);
}
