/*
 * Runs a caller-supplied action with the last valid manually entered connect IP, but only once the
 * device manager has loaded. The constructor subscribes to the manager's Loaded event so that
 * bound controls query CanExecute again when loading ends.
 */
using System;
using System.Windows.Input;
using LanviRo.Model.Implementation;

namespace LanviRo.Light.Command
{
    public class ShowAirSyncConnectCommand : ICommand
    {
        private DeviceModel deviceModel;
        private Action<string> commandAction;

        public ShowAirSyncConnectCommand(Action<string> action)
        {
            commandAction = action;
            deviceModel = DtModel.Instance.DeviceManager;
            deviceModel.Loaded += (sender, e) => CanExecuteChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The empty default handler lets the Loaded callback raise this event even when nothing is
        /// subscribed.
        /// </summary>
        public event EventHandler CanExecuteChanged = delegate { };

        public void Execute(object parameter)
        {
            // The load state is checked again here, so a direct call before loading does nothing.
            if (CanExecute(null))
            {
                var lastValidManualIP = DtModel.Instance.UserPreferences.LastValidManualConnectIP;
                commandAction.Invoke(lastValidManualIP);
            }
        }

        public bool CanExecute(object parameter)
        {
            return deviceModel.IsLoaded;
        }
    }
}
