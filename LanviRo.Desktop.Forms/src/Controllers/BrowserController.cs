/*
 * Hosts a WebBrowser inside a BrowserView, keeps it on a home site, wires the view's back,
 * forward, home and refresh buttons to the browser, and updates the buttons from the browser's
 * history. A NetworkChange subscription tracks connectivity. While the network is down, navigation
 * is cancelled and a local offline page is shown. The last real address is kept in savedUri so the
 * browser can return there on reconnection. Hosted browsers below version 7 skip offline handling
 * and are sent to the ie6Page file instead of HomeUrl.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Views;
using Solbenex.Components.Common;
using LanviRo.Model.Implementation;
using LanviRo.Infrastructure;
using LanviRo.Desktop.Command;
using System.IO.Compression;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// ComVisible lets an instance serve as a WebBrowser ObjectForScripting, so page script can
    /// call public methods such as Version, ClientVersion and NavigateRelative.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class BrowserController : IController
    {
        /// <summary>
        /// Set in the constructor when the hosted control reports a major version below 7; it
        /// disables offline handling and replaces home navigation with the ie6Page file.
        /// </summary>
        private readonly bool isOldIE;
        private readonly BrowserView browserView;
        protected WebBrowser webBrowser;
        private bool networkAvailable;
        internal string HomeUrl { get; private set; }
        private readonly string offlinePage;
        private readonly string ie6Page;
        /// <summary>
        /// True from the moment the offline page is requested until the network returns or Stop
        /// runs; while set, OnNavigating neither re-shows the offline page nor overwrites savedUri.
        /// </summary>
        private bool offlinePageShowing;
        private Uri savedUri;
        private static readonly string userAgentTemplate;
		
        public UserControl ViewControl
        {
            get { return browserView; }
        }
        
        /// <summary>
        /// Runs once, before the first controller exists, and builds the user agent from the IE
        /// version, the OS version and the theme name. IE 8 on OS 6.1 with a theme named Dark
        /// yields "... MSIE 8.0; Windows NT 6.1; Trident/4.0; dtclient DTP:Dark)"; version 7 leaves
        /// out the Trident token.
        /// </summary>
        static BrowserController() {
            userAgentTemplate = "User-Agent: Mozilla/4.0 (compatible; MSIE {0}.0; Windows NT {1}.{2}; {3} dtclient {4})\r\n";
            var theme = String.Format(CultureInfo.InvariantCulture, "DTP:{0}", ThemeManager.Instance.ThemeName);

            int ieVersion = CommonFunctions.GetMajorIEVersion();

            // When no IE version is detected, OS 6.2 and later (major 6 with minor above 1, or
            // major above 6) is assumed to have version 8, and anything older version 7.
            if (ieVersion <= 0) {
                if ((System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor > 1) 
                    || (System.Environment.OSVersion.Version.Major > 6)) {
                    ieVersion = 8;
                }
                else {
                    ieVersion = 7;
                }
            }

            if (ieVersion > 0) {
                var userAgent = String.Format(userAgentTemplate, ieVersion, System.Environment.OSVersion.Version.Major, System.Environment.OSVersion.Version.Minor, ieVersion > 7 ? "Trident/4.0;" : "", theme);
                BrowserNativeMethods.ChangeUserAgent(userAgent);
            }
        }

        /// <summary>
        /// offlinePage and ie6Page are file names resolved against the startup folder. HomeUrl must
        /// be an absolute URI, because the Uri constructor used for savedUri throws otherwise.
        /// </summary>
        public BrowserController(string homeUrl, string offlinePage, string ie6Page)
        {
            browserView = new BrowserView();            
            HomeUrl = homeUrl;
            this.offlinePage = Path.Combine(Application.StartupPath, offlinePage);
            this.ie6Page = Path.Combine(Application.StartupPath, ie6Page);
            networkAvailable = NetworkInterface.GetIsNetworkAvailable();
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(OnAvailabilityChanged);
            webBrowser = browserView.Browser;
            webBrowser.AllowWebBrowserDrop = false;
            webBrowser.ScriptErrorsSuppressed = true;
            savedUri = new Uri(HomeUrl);                          
            browserView.GoBack += OnGoBack;
            browserView.GoForward += OnGoForward;
            browserView.GoHome += OnGoHome;
            browserView.RefreshPage += OnRefresh;
            // Events are hooked before GoHome, so even the first navigation passes through
            // OnNavigating and can be swapped for the offline page.
            RegisterWebBrowserEvents();
            if (webBrowser.Version.Major < 7)
            {
                isOldIE = true;   
            }
            BrowserNativeMethods.SetIEConnectionMode(false);
            GoHome();
            DTInject.Kernel.Get<ControllerManager>().Add(this);
        }

        public void Start()
        {
        }

        /// <summary>
        /// Removing a newly created delegate works because delegates to the same method on the same
        /// instance compare equal. Because webBrowser is set to null afterwards, a second Stop
        /// skips the disposal block.
        /// </summary>
        public void Stop()
        {
            NetworkChange.NetworkAvailabilityChanged -= new NetworkAvailabilityChangedEventHandler(OnAvailabilityChanged);
            UnregisterWebBrowserEvents();
            if (webBrowser != null)
            {
                webBrowser.Stop();
                webBrowser.Navigate("about:blank");
                offlinePageShowing = false;
                webBrowser.Dispose();

                webBrowser = null;
            }
        }

        /// <summary>
        /// Prevents attaching each handler twice, which would run it twice per event;
        /// UnregisterWebBrowserEvents clears the flag.
        /// </summary>
        private bool webBrowserEventsRegistered;
        private void RegisterWebBrowserEvents()
        {
            if (!webBrowserEventsRegistered)
            {                
                webBrowser.DocumentCompleted += OnDocumentCompleted;
                webBrowser.CanGoBackChanged += OnCanGoBackChanged;
                webBrowser.CanGoForwardChanged += OnCanGoForwardChanged;
                webBrowser.NewWindow += OnNewWindow;
                webBrowser.Navigating += OnNavigating;
                webBrowserEventsRegistered = true;
            }
        }

        private void UnregisterWebBrowserEvents()
        {
            if (webBrowserEventsRegistered)
            {
                webBrowser.DocumentCompleted -= OnDocumentCompleted;
                webBrowser.CanGoBackChanged -= OnCanGoBackChanged;
                webBrowser.CanGoForwardChanged -= OnCanGoForwardChanged;
                webBrowser.NewWindow -= OnNewWindow;
                webBrowser.Navigating -= OnNavigating;
                webBrowserEventsRegistered = false;
            }
        }

        /// <summary>
        /// Logs every report but acts only on a real change, and never for old IE. The update is
        /// posted through DTGlobals.Context. On reconnection savedUri is reloaded and the offline
        /// flag cleared. A loss only updates networkAvailable; the offline page appears on the next
        /// navigation.
        /// </summary>
        private void OnAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {            
            DTInject.Kernel.Get<IErrorLog>().WriteMessage("Browser: AvailabilityChanged (" + e.IsAvailable + ")");
            if (!isOldIE && (networkAvailable != e.IsAvailable))
            {
                DTGlobals.Context.Post((d) =>
                    {                        
                        networkAvailable = e.IsAvailable;
                        if (networkAvailable)
                        {
                            webBrowser.Navigate(savedUri);
                            offlinePageShowing = false;
                        }
                    }, null);                
            }
        }

        /// <summary>
        /// PossiblyShowOfflinePage may cancel the navigation first. Otherwise the target goes into
        /// savedUri, except while the offline page is loading. Any URL ending in "#home" becomes a
        /// home navigation and the original request is cancelled.
        /// </summary>
        protected virtual void OnNavigating(object sender, WebBrowserNavigatingEventArgs webBrowserNavigatingEventArgs)
        {
            if (PossiblyShowOfflinePage())
            {   
                webBrowserNavigatingEventArgs.Cancel = true;
                return;
            }
            if (!offlinePageShowing)
            {
                savedUri = webBrowserNavigatingEventArgs.Url;
            }
            if (webBrowserNavigatingEventArgs.Url.OriginalString.EndsWith("#home"))
            {
                GoHome();
                webBrowserNavigatingEventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// Returns true only when it has just requested the offline page. offlinePageShowing is set
        /// before Navigate, so the Navigating event for the offline page itself neither re-enters
        /// here nor replaces savedUri.
        /// </summary>
        private bool PossiblyShowOfflinePage()
        {            
            if (!isOldIE && !offlinePageShowing && !networkAvailable)
            {
                webBrowser.Stop();
                offlinePageShowing = true;
                webBrowser.Navigate(offlinePage);
                return true;
            }

            
            return false;
        }

        /// <summary>
        /// Uses the href of the focused element, or of its parent when the element has none, and
        /// passes it to CommonFunctions.OpenBrowser. The new window is cancelled only when that
        /// call returns true; otherwise the control's default behaviour goes ahead.
        /// </summary>
        protected virtual void OnNewWindow(object sender, CancelEventArgs e)
        {
            if (webBrowser.Document != null)
            {
                var element = webBrowser.Document.ActiveElement;
                if (element != null)
                {
                    var link = element.GetAttribute("href");
                    if (String.IsNullOrEmpty(link) && (element.Parent != null))
                    {
                        link = element.Parent.GetAttribute("href");
                    }
                    if (!String.IsNullOrEmpty(link))
                    {
                        if (CommonFunctions.OpenBrowser(link))
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The double-click handler is attached to the element with id "q" after every load, since
        /// each load brings a new document.
        /// </summary>
        private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            DTInject.Kernel.Get<IErrorLog>().WriteMessage("Browser: DocumentComplete (" + e.Url + ")");
            BrowserNativeMethods.SetIEConnectionMode(false);
            browserView.DocumentComplete();
            if (webBrowser.Document != null)
            {
                var element = webBrowser.Document.GetElementById("q");
                if (element != null)
                {
                    element.AttachEventHandler("ondblclick", OnQueryDoubleClick);
                }
            }
        }

        private void OnQueryDoubleClick(object sender, EventArgs e)
        {
            if (webBrowser.Document != null)
            {
                var element = webBrowser.Document.GetElementById("q");
                if (element != null)
                {
                    element.Focus();
                }
            }
        }

        private void OnCanGoForwardChanged(object sender, EventArgs e)
        {
            browserView.UpdateView(webBrowser.CanGoForward, webBrowser.CanGoBack);
        }

        private void OnCanGoBackChanged(object sender, EventArgs e)
        {
            browserView.UpdateView(webBrowser.CanGoForward, webBrowser.CanGoBack);
        }

        private void OnGoBack(object sender, EventArgs e)
        {
            webBrowser.GoBack();
        }

        private void OnGoForward(object sender, EventArgs e)
        {
            webBrowser.GoForward();
        }

        private void OnGoHome(object sender, EventArgs e)
        {
            GoHome();
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            webBrowser.Refresh();
        }
        
        private void GoHome()
        {
            if (isOldIE)
            {
                webBrowser.Navigate(ie6Page);
            }
            else
            {
                webBrowser.Navigate(HomeUrl);
            }
        }

        public String Version()
        {
            return "1.0.0.0";
        }

        /// <summary>
        /// Get the LanviRo client version.
        /// </summary>
        public String ClientVersion()
        {
            return Application.ProductVersion;
        }

        /// <summary>
        /// Allow navigation with-in the same site.
        /// </summary>
        public bool NavigateRelative(String url)
        {
            if (isOldIE)
            {
                webBrowser.Navigate(ie6Page);
                return false;
            }
            Uri uri;
            if (Uri.TryCreate(HomeUrl + url, UriKind.Absolute, out uri))
            {
                webBrowser.Navigate(uri.AbsoluteUri);
                return true;
            }
            return false;
        }
    }
}
