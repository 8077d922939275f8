using System;
using System.Windows.Forms;
using LanviRo.Desktop.Interfaces;
using Ninject.Core;

namespace LanviRo.Desktop.Controllers
{
    public class AboutUsController : IController
    {
        private readonly IAboutUsView aboutUsView;
        /// <summary>
        /// Set once by RegisterEvents so repeated Start calls do not attach the click handlers
        /// again, which would make each click open its page twice.
        /// </summary>
        private bool eventRegister;

        [Inject]
        public AboutUsController(IAboutUsView aboutUsView)
        {
            this.aboutUsView = aboutUsView;
        }

        public void Start()
        {
            if (!eventRegister)
                RegisterEvents();

            aboutUsView.ShowModeless();
        }

        /// <summary>
        /// Does nothing, so handlers stay attached and the flag stays set for the next Start.
        /// </summary>
        public void Stop() { }

        private void RegisterEvents()
        {
            eventRegister = true;
            aboutUsView.AcknowledgmentClicked += aboutUsView_AcknowledgmentClicked;
            aboutUsView.LicenseClicked += aboutUsView_LicenseClicked;
        }

        private static void aboutUsView_LicenseClicked(object sender, EventArgs e)
        {
            // Process.Start hands the address to the shell, which opens it in the default browser.
            System.Diagnostics.Process.Start("http://www.mediavendor.example/eula/");
        }

        private static void aboutUsView_AcknowledgmentClicked(object sender, EventArgs e)
        {
            // Resolved from the executable's folder rather than the current working directory.
            string path = System.IO.Path.Combine(Application.StartupPath, "acknowledgments.html");
            System.Diagnostics.Process.Start(path);
        }
    }
}
