/*
 * Centres the line2 label horizontally on the first arrange pass, using its text width measured
 * once at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanviRo.Light.Controls {
	/// <summary>
	/// Interaction logic for DeviceInitView.xaml
	/// </summary>
	public partial class DeviceInitView : System.Windows.Controls.UserControl {
		/// <summary>
		/// Measured text of line2, built once in the constructor; only its Width is read.
		/// </summary>
		System.Windows.Media.FormattedText text;

		private bool initialized = false;

		public DeviceInitView() {
			InitializeComponent();

			var typeface = new System.Windows.Media.Typeface(line2.FontFamily, line2.FontStyle, line2.FontWeight, line2.FontStretch);

			text =
				new System.Windows.Media.FormattedText((string)line2.Content,
				System.Globalization.CultureInfo.CurrentUICulture,
				System.Windows.FlowDirection.LeftToRight,
				typeface, line2.FontSize,
				line2.Foreground);
		}

		protected override Size ArrangeOverride(Size arrangeBounds) {
			if (!initialized) {
				// Left margin that centres the text: for a 400 wide arrange and 120 wide text,
				// xPos is 200 - 60 = 140.
				var xPos = (arrangeBounds.Width / 2) - (text.Width / 2);
				var thickness = new Thickness
					( xPos, 0, 0, 0);

				line2.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				line2.Margin = thickness;

				initialized = true;
			}
			return base.ArrangeOverride(arrangeBounds);
		}
	}
}
