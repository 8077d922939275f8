/*
 * Runs the getting-started screen. Start loads a view plugin chosen by the current theme name,
 * hooks the view's actions, and fetches an app price on a worker thread to show in the view.
 * Actions open support pages, show the featured app, open the manual connect dialog, or start a
 * device scan; a scan also starts when the device model raises BonjourFailedToStart. Each scan is
 * followed through two one-shot subscriptions, started and then stopped, which show and hide the
 * view's progress.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

using LanviRo.GettingStarted;
using LanviRo.Desktop.Forms;

using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using LanviRo.Publishing.Plugins;

using Solbenex.Components.Common;

using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
    class GettingStartedController : IController
    {
        /// <summary>
        /// Keys telling View.UpdateText which text to change: the price, the manual connect text
        /// and the scanning text.
        /// </summary>
        const string priceKey = "PRICEKEY";
        const string manualConnectKey = "MANUALCONNECTKEY";
        const string scanningKey = "SCANNINGKEY";

        private IDeviceModel deviceModel;

        public GettingStartedControl View { get; private set; }

        string priceUrl = "https://api.vendor.example/v1/client/android_upgrade_price";

        #region IController Members
        public void Start()
        {
            // Each listed theme name picks a plugin by a fixed ID, and any other theme gets the
            // last one; View is null if the load returns nothing.
            if (ThemeManager.Instance.ThemeName == "TalvoZo")
                View = GettingStartedPluginManager.LoadGettingStartedPlugin("B94D8756-3BEA-42c7-A8AD-81480AF2DA51");
            else if (ThemeManager.Instance.ThemeName == "IXVEVO")
                View = GettingStartedPluginManager.LoadGettingStartedPlugin("F11FA679-6434-484a-A195-96968C4AD36E");
            else
                View = GettingStartedPluginManager.LoadGettingStartedPlugin("D80CC691-5E6F-40c9-8969-62631D44738D");
            deviceModel = DTInject.Kernel.Get<IDeviceModel>();
            deviceModel.BonjourFailedToStart += OnBonjourFailedToStart;
            // Without a view, no action handler is attached and no price is fetched.
            if (View != null)
            {
                View.Action += OnGettingStartedAction;
                // The price request is a blocking web call, so it runs on a thread-pool thread
                // instead of inside Start.
                ThreadPool.QueueUserWorkItem(state =>
                                                 {
                                                     UpdateAppPrice();
                                                 });
            }
        }

        void OnBonjourFailedToStart(object sender, EventArgs e)
        {
            StartScan();
        }

        public void Stop()
        {
            if (View != null)
                View.Action -= OnGettingStartedAction;
            deviceModel = null;
        }
        #endregion

        void OnGettingStartedAction(object sender, GettingStartedEventArgs e)
        {
            // Actions not listed here are ignored; Discussions and Support both open the same
            // forum page.
            switch (e.Action)
            {
                case GettingStartedAction.FeaturedAppSelected:
                    DTInject.Kernel.Get<IViewManager>().ShowApp(Properties.Resources.DTAndroidMusicRelativeUrl, false);
                    DTInject.Kernel.Get<Sidebar>().SelectAppsNode();
                    break;
                case GettingStartedAction.HelpSelect:
                    CommonFunctions.OpenBrowser(Properties.Resources.DTForumListSupportedDevicesUrl);
                    break;
                case GettingStartedAction.DiscussionsSelect:
                    CommonFunctions.OpenBrowser(Properties.Resources.DTForumUrl);
                    break;
                case GettingStartedAction.SupportSelect:
                    CommonFunctions.OpenBrowser(Properties.Resources.DTForumUrl);
                    break;
                case GettingStartedAction.WatchYouTubeSelect:
                    CommonFunctions.OpenBrowser(Properties.Resources.AppsHomeUrl + Properties.Resources.DTAndroidMusicRelativeUrl);
                    break;
                case GettingStartedAction.ScanForDevices:
                    StartScan();
                    break;
                case GettingStartedAction.ManualConnectDevice:
                    ManualDeviceConnectController.PresentAirSyncDialog();
                    break;
            }
        }

        private void StartScan()
        {
            // While a scan is in progress, neither a second scan nor a second subscription is
            // started.
            if (!deviceModel.IsScanInProgress)
            {
                deviceModel.DntpScanStarted += OnDntpScanStarted;
                deviceModel.StartScanForDntpDevices();             
            }
        }

        void OnDntpScanStarted(object sender, EventArgs e)
        {
            // The started handler removes itself before listening for the stop, so each scan shows
            // and hides the progress only once.
            deviceModel.DntpScanStarted -= OnDntpScanStarted;
            deviceModel.DntpScanStopped += OnDntpScanStopped;
            View.UpdateText(scanningKey, string.Empty);
            View.ShowProgress();
        }

        void OnDntpScanStopped(object sender, EventArgs e)
        {
            deviceModel.DntpScanStopped -= OnDntpScanStopped;
            View.HideProgress();
            // After the scan, the manual connect text is updated with an empty value, in the same
            // way as the scanning text.
            View.UpdateText(manualConnectKey, string.Empty);
        }

        private void UpdateAppPrice()
        {
            try
            {
                Uri uri;
                // An invalid URL skips the request without any error.
                if (Uri.TryCreate(priceUrl, UriKind.Absolute, out uri))
                {
                    HttpWebRequest webRequest = Importers.ImporterUtilities.CreateWebRequest(uri);
                    string response = Importers.ImporterUtilities.GetWebText(webRequest, "text/html");

                    if (!string.IsNullOrEmpty(response))
                    {
                        // First look for something that matches prices (i.e. $1.99)
                        Regex rx = new Regex(@"^\$\d{1,2}\.\d{2}", RegexOptions.CultureInvariant | RegexOptions.Singleline);
                        // The pattern is anchored at the start of the response: "$1.99" and
                        // "$12.50 off" yield the price, but "Price $1.99" and "$100.00" do not
                        // match, and the view keeps its text.
                        Match match = rx.Match(response);
                        if (match.Success)
                            View.UpdateText(priceKey, match.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the request or parsing is logged and swallowed, so the worker
                // thread ends quietly and the view keeps its current text.
                ErrorLog.Default.WriteError(ex, "Failed to update app price!");
            }
        }
    }
}
