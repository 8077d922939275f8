/*
 * A window that moves focus to the Email field whenever it becomes visible, and that hides instead
 * of closing, clearing StatusText, so the same instance can be shown again.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanviRo.Light.Controls
{
    public partial class DiagnosticsDialog
    {
        public DiagnosticsDialog()
        {
            InitializeComponent();

            IsVisibleChanged += OnIsVisibleChanged;
        }

        void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Email.Focus();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window object alive; Hide then removes it from view.
            e.Cancel = true;
            Hide();
            StatusText.Text = string.Empty;
            base.OnClosing(e);
        }
    }
}
