/*
 * Contract for the devices attached to the application: LoadConnectedDevices pairs with
 * ConnectedDevices, IsLoaded and the Loaded event, while arrival, departure, mounting, updates and
 * rejected or unsupported devices are reported through events. It also connects devices by IP
 * address, with or without a port, and runs a scan for them with start, stop and progress events.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Model.Interfaces
{
    public interface IDeviceModel
    {
        void LoadConnectedDevices();

        IEnumerable<IDevice> ConnectedDevices
        {
            get;
        }

        event EventHandler<DeviceEventArgs> DeviceArrived;
        event EventHandler<DeviceEventArgs> DeviceDeparted;
        event EventHandler<DeviceEventArgs> DeviceMounted;
        event EventHandler<DeviceEventArgs> DeviceUnmounted;
        event EventHandler<DeviceEventArgs> DeviceUpdated;
        event EventHandler BonjourFailedToStart;
        event EventHandler<DeviceInfoEventArgs> DeviceNotSupported;
        event EventHandler<DeviceInfoEventArgs> ClientUpgradeRequest;
        event EventHandler<DeviceInfoEventArgs> DeviceRejected;
        event EventHandler Loaded;

        bool IsLoaded
        {
            get;
        }
        
        /// <summary>
        /// Lists a device's media of one type; ReloadDevice returns the device for an id string.
        /// </summary>
        IEnumerable<IMedia> MediaItems(IDevice device, MediaType mediaType);
        IDevice ReloadDevice(string deviceId);

        bool ConnectDntpDevice(IPAddress ipAddress);
        bool ConnectDntpDevice(IPAddress ipAddress, short port);
        void ConnectPersistedDntpDevices();
        
        void StartScanForDntpDevices();
        void StopScanForDntpDevices();
        event EventHandler DntpScanStarted;
        event EventHandler DntpScanStopped;
        event ProgressDelegate DntpScanProgress;
        bool IsScanInProgress { get; }

    }
}
