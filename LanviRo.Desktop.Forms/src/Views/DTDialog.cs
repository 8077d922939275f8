using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// Base of the dialogs that take a web address (import, subscribe): a busy wheel the subclass
    /// hands in, and taking an address the user has copied.
    /// </summary>
    public class DTDialog : DTDialogBase
    {
        /// <summary>
        /// The wheel ShowBusy and HideBusy run; subclasses set it after building their controls.
        /// </summary>
        protected ProgressWheel ProgressWheel { get; set; }

        public virtual void ShowBusy()
        {
            if (ProgressWheel != null)
                ProgressWheel.ShowProgressWheel(ProgressWheel);
        }

        public virtual void HideBusy()
        {
            if (ProgressWheel != null)
                ProgressWheel.HideProgressWheel(ProgressWheel);
        }

        /// <summary>
        /// Puts the clipboard's text in the box when it is a web or feed address. A clipboard that
        /// another program holds just leaves the box as it is.
        /// </summary>
        protected static void TryPopulateUrlFromClipboard(TextBox textBox)
        {
            string text;
            try
            {
                if (!Clipboard.ContainsText())
                    return;
                text = Clipboard.GetText().Trim();
            }
            catch (ExternalException)
            {
                return;
            }

            Uri uri;
            if (!Uri.TryCreate(text, UriKind.Absolute, out uri))
                return;
            string scheme = uri.Scheme.ToLowerInvariant();
            if (scheme != Uri.UriSchemeHttp && scheme != Uri.UriSchemeHttps && scheme != "feed" && scheme != "itpc" && scheme != "pcast")
                return;

            if (textBox.Text != text)
            {
                textBox.Text = text;
                textBox.SelectAll();
            }
        }
    }
}
