using System.ComponentModel;
using System.Windows;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// How to connect a device, shown when the tray icon is double-clicked with no device connected. The one
    /// instance is shown again each time, so closing only hides it.
    /// </summary>
    public partial class InstructionsWindow : Window
    {
        public InstructionsWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
