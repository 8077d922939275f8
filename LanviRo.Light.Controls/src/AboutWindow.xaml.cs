using System.Windows;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// The program's name, version, licence agreement and acknowledgements (AboutViewModel); shown as a
    /// dialog, which its close button ends.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
