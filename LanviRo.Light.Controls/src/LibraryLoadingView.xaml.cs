/*
 * Centres lblTitle and lblTitle2 horizontally on the first arrange pass: each label's text is
 * measured once at construction, and its width becomes a left margin within the arrange width less
 * layoutRoot's right margin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanviRo.Light.Controls {
	/// <summary>
	/// Interaction logic for LibraryLoadingView.xaml
	/// </summary>
	public partial class LibraryLoadingView : System.Windows.Controls.UserControl {
		System.Windows.Media.FormattedText text1, text2;

		private bool initialized = false;
		public LibraryLoadingView() {
			InitializeComponent();

			// Both measurements use lblTitle's font family, style, weight and stretch; only size
			// and brush come from each label.
			var typeface = new System.Windows.Media.Typeface(lblTitle.FontFamily, lblTitle.FontStyle, lblTitle.FontWeight, lblTitle.FontStretch);

			text1 =
				new System.Windows.Media.FormattedText((string) lblTitle.Content,
					System.Globalization.CultureInfo.CurrentUICulture,
					System.Windows.FlowDirection.LeftToRight,
					typeface, lblTitle.FontSize,
					lblTitle.Foreground);

			text2 =
				new System.Windows.Media.FormattedText((string) lblTitle2.Content,
					System.Globalization.CultureInfo.CurrentUICulture,
					System.Windows.FlowDirection.LeftToRight,
					typeface, lblTitle2.FontSize,
					lblTitle2.Foreground);
		}

		protected override Size ArrangeOverride(Size arrangeBounds) {
			if (!initialized) {
				Double width = arrangeBounds.Width - layoutRoot.Margin.Right;

				// For a 500 wide arrange, a right margin of 20 and 100 wide text, xPos is 240 - 50
				// = 190.
				Double xPos = (width / 2) - (text1.Width/2);
				// The top and bottom margins are carried over, while the right margin becomes 0.
				Thickness tmargin = lblTitle.Margin;
				var thickness = new Thickness
					(xPos, tmargin.Top, 0, tmargin.Bottom);
				lblTitle.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				lblTitle.Margin = thickness;

				width = arrangeBounds.Width - layoutRoot.Margin.Right;
				xPos = (width / 2) - (text2.Width /2);
				tmargin = lblTitle2.Margin;
				thickness = new Thickness
					(xPos, tmargin.Top, 0, tmargin.Bottom);

				lblTitle2.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				lblTitle2.Margin = thickness;

				initialized = true;
			}
			return base.ArrangeOverride(arrangeBounds);
		}
	}
}
