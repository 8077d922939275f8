/*
 * Shows a modal form prefilled with the device's manufacturer and model, letting the user correct
 * those values and add comments. On Send, it builds a plain-text report that pairs the user's
 * entries with device-reported, USB, application and OS details. The report is mailed through an
 * ISendEmailCommand taken from the injected container. The container is set by property injection,
 * so it must be set before Send is raised.
 */
using System;
using System.Net.Mail;
using System.Reflection;
using System.Threading;
using Ninject.Core;
using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using System.Threading;
using LanviRo.Desktop.Command.Interfaces;
using LanviRo.Desktop.Command;

namespace LanviRo.Desktop.Controllers
{
    public class SendDeviceInfoController : DisposableBase, IController
    {
        private readonly SendDeviceInfoView view;
        private readonly IDevice device;
        private IContainer container;

        /// <summary>
        /// Ninject fills this after construction; OnViewSend reads it without a null check.
        /// </summary>
        [Inject]
        public IContainer Container
        {
            get { return container; }
            set { container = value; }
        }

        public SendDeviceInfoController(IDevice device)
        {
            view = new SendDeviceInfoView();
            this.device = device;
        }

        private void OnViewSend(object sender, EventArgs e) 
        {
            // Placeholders 0–2 take the user's entries and 3–8 take system values; a missing VID
            // or PID becomes empty text.
            var body = String.Format("User:\r\nMfg:      {0}\r\nModel:    {1}\r\nComments: {2}\r\n\r\n--------------------------------------------------\r\nSystem:\r\nMfg:      {3}\r\nModel:    {4}\r\nVID:      {5}\r\nPID:      {6}\r\nDT ver:   {7}\r\nWin ver:  {8}",
                                    view.Manufacturer,
                                    view.Model,
                                    view.Comments,
                                    device.Manufacturer,
                                    device.Model,
                                    device.UsbInfo.VID ?? String.Empty,
                                    device.UsbInfo.PID ?? String.Empty, 
                                    Assembly.GetExecutingAssembly().GetName().Version,
                                    Environment.OSVersion);

            // A new command is resolved for each Send, so each report has its own sender,
            // recipient and server settings.
            var emailCmd = container.Get<ISendEmailCommand>();
            emailCmd.FromAddress = new MailAddress("deviceids@devicereports.example");
            emailCmd.ToAddress = new MailAddress("deviceids@devicereports.example");
            emailCmd.Subject = "Device Info (Windows)";
            emailCmd.Body = body;
            emailCmd.SmtpHost = "mail.devicereports.example";
            emailCmd.SmtpPort = 27;

            // Sending runs on a pool thread; any outcome of Execute is not observed here.
            ThreadPool.QueueUserWorkItem(x => emailCmd.Execute());
        }

        #region IController Members

        public void Start() 
        {
            RegisterEvents();

            view.Manufacturer = device.Manufacturer;
            view.Model = device.Model;

            // ShowDialog blocks until the form closes, so Start returns only after the user is
            // done.
            view.ShowDialog();
        }

        public void Stop() { UnregisterEvents(); }
        
        #endregion

        private void RegisterEvents() 
        {
            view.Send += OnViewSend;
        }

        private void UnregisterEvents() 
        {
            view.Send -= OnViewSend;
        }

        protected override void Dispose(bool disposing) 
        {
            // The handler is detached and the view disposed only on an explicit Dispose, not from
            // a finalizer.
            if (!disposing) return;
            UnregisterEvents();
            view.Dispose();
        }
    }
}
