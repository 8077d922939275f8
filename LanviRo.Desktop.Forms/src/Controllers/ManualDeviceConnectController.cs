/*
 * Shows a modal dialog for connecting to a device by IP address and runs the connect command on a
 * thread-pool thread. All state is static: the open dialog and the command in flight. Dialog
 * events, the device manager's Loaded event and the command's callbacks all touch this state, so
 * each takes dialogLock first. PresentAirSyncDialog wires the handlers, blocks in ShowModal, then
 * unhooks everything and clears the fields, so callbacks that come later find a null dialog and
 * return. A successful connect stores the address as the last valid IP, which prefills the dialog
 * next time.
 */
using System;
using System.Threading;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;


namespace LanviRo.Desktop.Controllers
{
    public class ManualDeviceConnectController
    {
        /// <summary>
        /// Guards manualConnectDialog and connectCommand; every method here that reads or changes
        /// them holds this lock.
        /// </summary>
        private static readonly object dialogLock = new object();
        private static AirSyncDialog manualConnectDialog;
        private static ManualAirSyncConnectCommand connectCommand;

        public static void PresentAirSyncDialog()
        {
            string ipAddress;
            // Loaded is subscribed before IsLoaded is read, both under the lock. A load that
            // finishes in between still marks the dialog ready, because OnDeviceModelLoaded waits
            // for the lock and then sets IsReady.
            lock (dialogLock) {
                ipAddress = DtModel.Instance.UserPreferences.LastValidManualConnectIP;
                DtModel.Instance.DeviceManager.Loaded += OnDeviceModelLoaded;
                manualConnectDialog = new AirSyncDialog(ipAddress);
                manualConnectDialog.HelpClicked += dialog_HelpClicked;
                manualConnectDialog.ConnectClicked += dialog_ConnectClicked;
                manualConnectDialog.CancelClicked += dialog_CancelClicked;
                manualConnectDialog.IsReady = DtModel.Instance.DeviceManager.IsLoaded;
            }

            // Shown outside the lock because ShowModal blocks until the dialog closes, and the
            // handlers it triggers need the lock themselves.
            manualConnectDialog.ShowModal();

            lock (dialogLock) {
                // Clearing the dialog and unregistering the command after close turns any late
                // Loaded or command callback into a no-op.
                DtModel.Instance.DeviceManager.Loaded -= OnDeviceModelLoaded;
                manualConnectDialog = null;
                UnregisterCommand();
            }
        }

        private static void OnDeviceModelLoaded(object sender, EventArgs e)
        {
            lock (dialogLock) {
                if (manualConnectDialog != null) {
                    manualConnectDialog.IsReady = true;
                }
            }
        }

        /// <summary>
        /// Starts one connect attempt for the entered address. Disabling the connect button stops a
        /// second attempt until an error or a failed result turns it back on.
        /// </summary>
        private static void dialog_ConnectClicked(object sender, EventArgs e)
        {
            lock (dialogLock) {
                if (manualConnectDialog == null) {
                    return;
                }
                
                connectCommand = new ManualAirSyncConnectCommand(
                    manualConnectDialog.IpAddress);
                connectCommand.Completed += command_Completed;
                connectCommand.CommandError += command_CommandError;
                manualConnectDialog.ConnectButtonEnabled = false;
                // Captured in a local because a cancel or completion may set connectCommand to
                // null before the pool thread runs Execute.
                ManualAirSyncConnectCommand command = connectCommand;
                ThreadPool.QueueUserWorkItem(
                    state =>
                        {
                            command.Execute();
                            return;
                        });
            }
        }

        private static void dialog_CancelClicked(object sender, EventArgs e)
        {
            lock (dialogLock) {
                // Cancelling and unhooking first means the command's later result cannot re-enable
                // the button or set an error on a closing dialog.
                if (connectCommand != null) {
                    connectCommand.Cancel();
                    UnregisterCommand();
                }
                if (manualConnectDialog == null) {
                    return;
                }
                manualConnectDialog.Close();
            }
        }

        private static void command_CommandError(object sender, ExceptionEventArgs e)
        {
            lock (dialogLock) {
                UnregisterCommand();

                if (manualConnectDialog == null) {
                    return;
                }

                manualConnectDialog.ConnectButtonEnabled = true;
                manualConnectDialog.ErrorMessage = 
                    e.Exception.Message;
            }
        }

        /// <summary>
        /// On success the address is saved as LastValidManualConnectIP and the dialog closes. On
        /// failure the button is turned back on and the command's message is shown, or a fixed
        /// fallback text when that message is null or empty.
        /// </summary>
        private static void command_Completed(object sender, EventArgs e)
        {
            lock (dialogLock) {
                UnregisterCommand();

                if (manualConnectDialog == null) {
                    return;
                }

                ManualAirSyncConnectCommand cmd =
                    (ManualAirSyncConnectCommand) sender;

                if (cmd.Success) {
                    DtModel.Instance.UserPreferences.LastValidManualConnectIP
                        = manualConnectDialog.IpAddress;
                    DtModel.Instance.UserPreferences
                        .SaveAndNotifyIfDirty();
                    manualConnectDialog.Close();
                }
                else {
                    manualConnectDialog.ConnectButtonEnabled = true;
                    manualConnectDialog.ErrorMessage = !string.IsNullOrEmpty(cmd.ErrorMessage) ?
                        cmd.ErrorMessage : "Unable to find device.";
                }
            }
        }

        private static void dialog_HelpClicked(object sender, EventArgs e)
        {
            CommonFunctions.OpenBrowser(Resources.DTAirSyncManualConnectUrl);
        }

        /// <summary>
        /// Only called while dialogLock is held; a repeat call does nothing once connectCommand is
        /// null.
        /// </summary>
        private static void UnregisterCommand()
        {
            if (connectCommand != null) {
                connectCommand.Completed -= command_Completed;
                connectCommand.CommandError -= command_CommandError;
                connectCommand = null;
            }
        }
    }
}
