/*
 * Turns device connect and disconnect notifications, and on-demand enumeration of connected
 * devices, into media repositories. The constructor posts work to the main application control's
 * thread. That work subscribes to the connect and disconnect notifications and starts listening
 * with the control's window handle. Each connected device is wrapped in an iPodRepository and
 * raised through ArrivedEvent. A departure is raised through DepartedEvent as a drive-letter
 * string, the same key GetMediaRepositories reads. Dispose stops listening once, whether it is
 * called directly or from the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharePodLib;
using System.Windows.Forms;
using Solbenex.Components.Device;
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
    class iPodManager : IMediaRepositoryManager, IDisposable
    {
        #region IMediaRepositoryManager Members

        public event ArrivedDelegate ArrivedEvent;

        public event DepartedDelegate DepartedEvent;

        public iPodManager()
        {
            var control = CommonFunctions.MainApplicationControl;
            if (control != null)
            {
                // BeginInvoke queues the subscription, so the constructor returns before it
                // happens. If there is no main control, nothing is subscribed and no events are
                // ever raised.
                control.BeginInvoke((MethodInvoker)delegate()
                {
                    Device.IPodConnected += new Device.IPodConnectedHandler(Device_IPodConnected);
                    Device.IPodDisconnected += new Device.IPodDisconnectedHandler(Device_IPodDisconnected);

                    try
                    {
                        Device.ListenForDeviceChanges(control.Handle);
                    }
                    catch (Exception e)
                    {
                        ErrorLog.Default.WriteError(e, "iPodManager");
                    }
                });
            }
        }

        ~iPodManager()
        {
            Dispose(false);
        }

        void Device_IPodConnected(IPod iPod)
        {
            DeviceInfo deviceInfo = null;

            // "/" is the value the disconnect handler uses for iPhone departures. No DeviceInfo
            // lookup is made for it, so the repository receives null.
            if (!iPod.DriveLetter.Equals("/"))
            {
                deviceInfo = DeviceInfo.TryGetDeviceInfo(iPod.DriveLetter);
            }

            if (ArrivedEvent != null)
            {
                ArrivedEvent(new iPodRepository(iPod, deviceInfo));
            }
        }

        void Device_IPodDisconnected(EventArgs args)
        {
            if (DepartedEvent != null)
            {
                string driveLetter = null;

                // An iPhone departure yields "/" and a standard one yields its drive letter. Any
                // other args type, or an empty drive letter, logs a warning instead of raising
                // DepartedEvent.
                if (args is IPhoneDisconnectEventArgs)
                {
                    driveLetter = "/";
                }
                else if (args is StandardIPodDisconnectEventArgs)
                {
                    StandardIPodDisconnectEventArgs ep = (StandardIPodDisconnectEventArgs)args;
                    driveLetter = ep.DriveLetter;
                }

                if (!String.IsNullOrEmpty(driveLetter))
                {
                    DepartedEvent(driveLetter);
                }
                else
                {
                    ErrorLog.Default.WriteWarning("Device_IPodDisconnected: unexpected EventArgs derived type.");
                }
            }
        }

        public IEnumerable<IMediaRepository> GetMediaRepositories()
        {
            List<IMediaRepository> ipodList = new List<IMediaRepository>();

            List<IPod> rawIpodList = null;
            try
            {
                rawIpodList = IPod.GetAllConnectedIPods(IPodLoadAction.NoLoad);             
            }
            catch
            {
                //b/c of buggy sharepodlib
            }

            // If enumeration threw, rawIpodList is still null and an empty list is returned.
            if (rawIpodList == null)
                return ipodList;

            foreach (IPod rawIpod in rawIpodList)
            {
                DeviceInfo deviceInfo = null;

                if (!rawIpod.DriveLetter.Equals("/"))
                {
                    deviceInfo = DeviceInfo.TryGetDeviceInfo(rawIpod.DriveLetter);
                }

                try
                {
                    // A device whose repository constructor throws is skipped, so the remaining
                    // devices are still returned.
                    ipodList.Add(new iPodRepository(rawIpod, deviceInfo));
                }
                catch (Exception)
                {
                    //bad ipod
                }
            }

            return ipodList;

        }

        #endregion

        /// <summary>
        /// This is set only after StopListeningForDeviceChanges returns. If that call throws, the
        /// flag stays false and a later Dispose tries again.
        /// </summary>
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); //because we are doing cleanup for object manually, our destructor does not need to be called (and in fact would be costly), so tell GC this
        }

        /// <summary>
        /// The disposing argument is not read, so the finalizer and Dispose() do identical work.
        /// </summary>
        private void Dispose(bool disposing)
        {
            try
            {
                if (!disposed)
                {
                    Device.StopListeningForDeviceChanges();
                    disposed = true;
                }
            }
            catch (Exception)
            {
                //catch and ignore all exceptions, we don't want to them to throw at the dispose stage (especially if we're calling from destructor)
            }
        }
    }
}
