using System;
using System.Windows;
using System.Windows.Media;

namespace LanviRo.Desktop.Controls.WPF
{
    /// <summary>
    /// Asks the user to follow the program's news feed. The controller opens the browser on Follow
    /// and reports its progress here; those calls may come from any thread.
    /// </summary>
    public partial class FollowUsDialog : Window
    {
        public event EventHandler FollowClicked = delegate { };
        public event EventHandler NoClicked = delegate { };

        public FollowUsDialog()
        {
            InitializeComponent();

            followButton.Click += (s, e) => FollowClicked(this, EventArgs.Empty);
            noButton.Click += (s, e) => NoClicked(this, EventArgs.Empty);
        }

        public void EnableButtons(bool enable)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<bool>(EnableButtons), enable);
                return;
            }
            followButton.IsEnabled = enable;
            noButton.IsEnabled = enable;
        }

        /// <summary>
        /// Shows the status line, red when isError, with the description under it (none when null).
        /// </summary>
        public void UpdateStatus(bool isError, string status, string description)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<bool, string, string>(UpdateStatus), isError, status, description);
                return;
            }
            statusText.Text = status ?? string.Empty;
            statusText.Foreground = isError ? Brushes.Firebrick : SystemColors.ControlTextBrush;
            statusText.Visibility = string.IsNullOrEmpty(status) ? Visibility.Collapsed : Visibility.Visible;
            descriptionText.Text = description ?? string.Empty;
            descriptionText.Visibility = string.IsNullOrEmpty(description) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Closes the dialog on its own thread; callable from any thread.
        /// </summary>
        public void BeginClose()
        {
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
