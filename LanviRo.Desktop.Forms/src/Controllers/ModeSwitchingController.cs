/*
 * Runs a dialog that guides the user through switching a device into a given protocol mode. It
 * shows a confirmation when a device arrives and the instructions again when it departs.
 * Start(protocol, title) stores both and calls Start, which fetches a view from the container,
 * hooks the device model and view events, and shows it. Stop unhooks and closes. The registered
 * flag keeps the subscriptions single, and a Start while registered first stops the previous view.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using Ninject.Core;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Importers;
using System.Security.Cryptography;
using System.Configuration;

namespace LanviRo.Desktop.Controllers
{
    public class ModeSwitchingController : IController
    {
        private IModeSwitchingView switchingView;
        private readonly IDeviceModel deviceModel;
        /// <summary>
        /// Given to the view on Show. It stays Undefined until Start(protocol, title) sets it.
        /// </summary>
        private ApplicationProtocol currentProtocol = ApplicationProtocol.Undefined;
        /// <summary>
        /// Guards RegisterEvents and UnRegisterEvents so handlers are attached once and detached
        /// once.
        /// </summary>
        private bool registered;
        private string title;
        private readonly IContainer container;

        [Inject]
        public ModeSwitchingController(IContainer container, IDeviceModel deviceModel)
        {
            this.container = container;
            this.deviceModel = deviceModel;
        }

        private void RegisterEvents()
        {
            if (registered == false)
            {
                deviceModel.DeviceArrived += OnDeviceArrived;
                deviceModel.DeviceDeparted += OnDeviceDeparted;
                switchingView.Cancel += OnCancel;
                switchingView.VisitHelp += OnVisitHelp;
                registered = true;
            }
        }

        /// <summary>
        /// Opens the link from the LanviRoDeviceWiki app setting. If the browser cannot be opened,
        /// a message box shows the link so the user can open it by hand.
        /// </summary>
        public static void OnVisitHelp(object sender, EventArgs e)
        {
            string wikiLink = ConfigurationManager.AppSettings["LanviRoDeviceWiki"];
            bool worked = CommonFunctions.OpenBrowser(wikiLink);
            if (worked == false)
            {
                MessageBox.Show(
                    string.Format(CultureInfo.CurrentUICulture,
                    Resources.UnableToOpenLink,
                    wikiLink));
            }
        }

        private void UnRegisterEvents()
        {
            if (registered == true)
            {
                deviceModel.DeviceArrived -= OnDeviceArrived;
                deviceModel.DeviceDeparted -= OnDeviceDeparted;
                switchingView.Cancel -= OnCancel;
                switchingView.VisitHelp -= OnVisitHelp;
                registered = false;
            }
        }

        private void OnDeviceArrived(object sender, DeviceEventArgs e)
        {
            switchingView.ShowConfirmation(e.Device);
        }

        private void OnDeviceDeparted(object sender, DeviceEventArgs e)
        {
            switchingView.ShowModeSwitchingInstructions();
        }

        /// <summary>
        /// Cancel in the dialog ends the session the same way as an external Stop.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// While registered, Stop closes the previous view and drops its handlers before
        /// switchingView is replaced by a view from the container.
        /// </summary>
        public void Start()
        {
            if (registered == true)
            {
                Stop();
            }
            switchingView = container.Get<IModeSwitchingView>();
            switchingView.DialogTitle = title;
            RegisterEvents();
            switchingView.Show(currentProtocol);
        }

        /// <summary>
        /// Protocol and title persist in fields, so a later parameterless Start reuses them.
        /// </summary>
        public void Start(ApplicationProtocol protocol, string dialogTitle)
        {
            currentProtocol = protocol;
            title = dialogTitle;
            Start();
        }

        /// <summary>
        /// Unregisters before closing so no device event reaches the view after it closes.
        /// </summary>
        public void Stop()
        {
            UnRegisterEvents();
            switchingView.Close();
        }
    }
}
