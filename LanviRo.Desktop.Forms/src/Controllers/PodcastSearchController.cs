/*
 * Extends BrowserController by exposing itself to page script, so pages can start media playback
 * and podcast subscriptions. These calls run only while the loaded document shares HomeUrl's
 * scheme, host and port. A subscription runs a SubscribePodcastCommand on the thread pool. When
 * the command completes, is cancelled or fails, the script callback is invoked once. Any
 * navigation or new window drops a pending callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Model.Implementation;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using LanviRo.Desktop.Themes;
using System.IO.Compression;

namespace LanviRo.Desktop.Controllers
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class PodcastSearchController : BrowserController
    {        
        public PodcastSearchController(string homeUrl, string offlinePage, string ie6warningPage) : base(homeUrl, offlinePage, ie6warningPage)
        {
            // Set after the base constructor has already begun navigating home; from then on page
            // script can reach this object's public methods through window.external.
            webBrowser.ObjectForScripting = this;
        }

        protected override void OnNavigating(object sender, WebBrowserNavigatingEventArgs webBrowserNavigatingEventArgs)
        {
            // Whenever we navigate somewhere, cancel the subscription callback as we may not have been able to signal that
            // the subscription failed
            this.SubscribeDone = null;

            base.OnNavigating(sender, webBrowserNavigatingEventArgs);
        }

        protected override void OnNewWindow(object sender, CancelEventArgs e)
        {
            // Whenever we navigate somewhere, cancel the subscription callback as we may not have been able to signal that
            // the subscription failed
            this.SubscribeDone = null;

            base.OnNewWindow(sender, e);
        }

        private bool IsHomeSiteDocument()
        {
            Uri current = webBrowser != null ? webBrowser.Url : null;
            Uri home;
            if (current == null || !Uri.TryCreate(HomeUrl, UriKind.Absolute, out home))
            {
                return false;
            }
            return Uri.Compare(current, home, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Replaces the play queue with one WebMedia item and selects it, with auto-advance off.
        /// urlToPlay must be absolute, or the Uri constructor throws.
        /// </summary>
        public void PlayMedia(string title, string urlToPlay, object error, object success)
        {
            if (!IsHomeSiteDocument())
            {
                return;
            }
            WebMedia wm = new WebMedia(new Uri(urlToPlay), title, 0);
            PlayQueue q = DtModel.Instance.PlayQueue;
            q.Load(new List<IMedia> { wm }, this, null);
            q.PlayNextOnEndOfPresentation = false;
            q.CurrentIndex = 0;
        }

        // Script callback; while set, a subscription is in progress
        private object SubscribeDone;

        public void Subscribe(String url, object subscribeDone)
        {
            if (!IsHomeSiteDocument())
            {
                return;
            }
            // A call made while another subscription is pending is ignored, so at most one
            // callback is held.
            if (SubscribeDone == null)
            {
                SubscribeDone = subscribeDone;

                IPodcastModel model = (IPodcastModel)DtModel.Instance.MediaLibrary;
                SubscribePodcastCommand cmd = new SubscribePodcastCommand(new Uri(url), model);
                cmd.Completed += OnSubscribeDone;
                cmd.Canceled += OnSubscribeDone;
                cmd.CommandError += OnSubscribeDone;

                ThreadPool.QueueUserWorkItem(
                state =>
                {
                    cmd.Execute();
                });
            }
        }

        private void OnSubscribeDone(object sender, EventArgs e)
        {
            if (SubscribeDone != null)
            {
                // Invoking the empty member name calls the object's default member, which runs a
                // script function passed as the callback with no arguments.
                SubscribeDone.GetType().InvokeMember(string.Empty, BindingFlags.InvokeMethod, null, SubscribeDone, null);
            }

            SubscribeDone = null;

        }

    }
}
