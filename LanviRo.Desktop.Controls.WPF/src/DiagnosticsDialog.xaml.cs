using System;
using System.Windows;
using System.Windows.Media;

namespace LanviRo.Desktop.Controls.WPF
{
    /// <summary>
    /// Collects what the user sends with the diagnostics package and shows how the sending goes.
    /// The controller sends on a background thread, so the Show* and BeginClose calls may come
    /// from any thread.
    /// </summary>
    public partial class DiagnosticsDialog : Window
    {
        public event Action SendButtonClicked = delegate { };
        public event Action CancelButtonClicked = delegate { };

        public DiagnosticsDialog()
        {
            InitializeComponent();

            sendButton.Click += (s, e) => SendButtonClicked();
            cancelButton.Click += (s, e) => CancelButtonClicked();
        }

        public bool IncludeSensitiveInformation
        {
            get { return sensitiveCheckBox.IsChecked == true; }
        }

        public string UserEmailAddress
        {
            get { return emailTextBox.Text; }
        }

        public string AdditionalInformation
        {
            get { return messageTextBox.Text; }
        }

        public void ShowSending()
        {
            ShowStatus("Sending...", false, false);
        }

        public void ShowSent()
        {
            ShowStatus("Sent. Thank you.", false, false);
        }

        /// <summary>
        /// Shows the error and lets the user try again.
        /// </summary>
        public void ShowError(string message)
        {
            ShowStatus(message, true, true);
        }

        /// <summary>
        /// Closes the dialog on its own thread; callable from any thread.
        /// </summary>
        public void BeginClose()
        {
            Dispatcher.BeginInvoke(new Action(Close));
        }

        private void ShowStatus(string status, bool isError, bool canSend)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<string, bool, bool>(ShowStatus), status, isError, canSend);
                return;
            }
            statusText.Text = status;
            statusText.Foreground = isError ? Brushes.Firebrick : SystemColors.ControlTextBrush;
            sendButton.IsEnabled = canSend;
        }
    }
}
