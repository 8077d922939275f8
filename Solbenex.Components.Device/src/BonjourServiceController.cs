/*
 * Makes sure the Windows service whose display name begins with "Bonjour Service" is running
 * before device discovery uses it. StartBonjour looks the service up through GetBonjourService and
 * does nothing if none is found. It then polls the service status up to 20 times, 1.5 seconds
 * apart, so it waits about 30 seconds at most. If the service is stopped it is started; if it is
 * in some other state it is first stopped once. The controller is closed afterwards.
 */
using System;
using System.ServiceProcess;
using Solbenex.Components.Common;
using System.Threading;

namespace Solbenex.Components.Device
{
    /// componetized code to kick bonjour device discovery, since it depends on Bonjour to be running
    static class BonjourServiceController
    {
        private static int WAITMS = 1500;
        internal static void StartBonjour()
        {
            ServiceController bonjourService = GetBonjourService();
            if (bonjourService != null)
            {
                // maxwait caps the polling passes; bstarted records that a start or stop has been
                // tried, and didStart records that Start returned without throwing.
                int maxwait = 20, bstarted = 0; bool didStart=false;
                while (maxwait > 0 && bonjourService.Status != ServiceControllerStatus.Running)
                {
                    // A failed Start leaves didStart false, so the next pass tries Start again
                    // while the service still reports Stopped.
                    if (!didStart && bonjourService.Status == ServiceControllerStatus.Stopped)
                    {
                        bstarted = 1;
                        try
                        {
                            bonjourService.Start();
                            didStart = true;
                        }
                        catch (System.Exception ex)
                        {
                            ErrorLog.Default.WriteError(ex, "Failed to start Bonjour Service!");
                        }
                    }
                    else if (bstarted ==0  && bonjourService.CanStop)
                    {
                        // This branch runs at most once, and only if nothing was tried earlier. A
                        // service that is neither running nor stopped is stopped here so that a
                        // later pass can start it.
                        try
                        {
                            bonjourService.Stop();
                            bstarted = 1;
                        }
                        catch (System.Exception ex)
                        {
                            ErrorLog.Default.WriteError(ex, "Failed to stop Bonjour Service!");
                        }
                    }
                    Thread.Sleep(WAITMS);
                    // Status is a cached value, so Refresh is needed for the loop condition to see
                    // the service's new state.
                    bonjourService.Refresh();
                    maxwait--;
                }
                bonjourService.Close();
            }

        }

        private static ServiceController GetBonjourService()
        {
            try
            {
                foreach (ServiceController s in ServiceController.GetServices())
                {
                    // The first service whose display name starts with the prefix is returned
                    // open, and the caller must close it. Services that don't match are closed as
                    // the loop passes them.
                    if (s != null && !String.IsNullOrEmpty(s.DisplayName) && s.DisplayName.StartsWith("Bonjour Service"))
                    {
                        return s;
                    }
                    s.Close();
                }
            }
            catch (System.ComponentModel.Win32Exception) { }
            return null;
        }
    }
}
