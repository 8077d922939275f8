using System.Windows;
using System.Windows.Controls;

namespace LanviRo.Light.Controls {
	/// <summary>
	/// Interaction logic for FooterPanel.xaml
	/// </summary>
	public partial class FooterPanel : System.Windows.Controls.UserControl {
		/// <summary>
		/// All content comes from the XAML loaded here.
		/// </summary>
		public FooterPanel() {
			this.InitializeComponent();
		}
	}
}
