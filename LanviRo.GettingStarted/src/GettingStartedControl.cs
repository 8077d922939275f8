using System;
using System.Windows.Forms;

namespace LanviRo.GettingStarted
{
    /// <summary>
    /// Base of the getting-started pages that plugins supply for the right pane. A page reports the
    /// user's choices through Action; the desktop answers with UpdateText (keyed texts such as a
    /// price or a scan state) and shows or hides the page's progress indicator.
    /// </summary>
    public class GettingStartedControl : UserControl
    {
        /// <summary>
        /// Raised by the page when the user picks an action. A delegate field rather than an event,
        /// so that the pages derived from this class can raise it.
        /// </summary>
        public EventHandler<GettingStartedEventArgs> Action = delegate { };

        public virtual void ShowProgress()
        {
        }

        public virtual void HideProgress()
        {
        }

        /// <summary>
        /// Replaces the text the page shows under the key; unknown keys are ignored.
        /// </summary>
        public virtual void UpdateText(string key, string text)
        {
        }
    }

    /// <summary>
    /// What the user asked for on a getting-started page.
    /// </summary>
    public enum GettingStartedAction
    {
        FeaturedAppSelected,
        HelpSelect,
        DiscussionsSelect,
        SupportSelect,
        WatchYouTubeSelect,
        ScanForDevices,
        ManualConnectDevice,
        /// <summary>The support link: the same as SupportSelect.</summary>
        OpenSupportPage = SupportSelect,
        /// <summary>The manual-connection link: the same as ManualConnectDevice.</summary>
        ManualConnect = ManualConnectDevice
    }

    public class GettingStartedEventArgs : EventArgs
    {
        public GettingStartedAction Action { get; private set; }

        public GettingStartedEventArgs(GettingStartedAction action)
        {
            Action = action;
        }
    }

    /// <summary>
    /// Marks a getting-started page and names the device adapter (or theme page) it is for by its
    /// GUID, so that GettingStartedPluginManager can find it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class GettingStartedPlugInAttribute : Attribute
    {
        public string Guid { get; private set; }

        public GettingStartedPlugInAttribute(string guid)
        {
            Guid = guid;
        }
    }
}
