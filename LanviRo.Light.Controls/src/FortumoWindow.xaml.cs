/*
 * Loads a store payment page into an embedded browser inside a window that cannot be maximized,
 * and records a completed purchase in the saved user settings. The browser is made visible once a
 * page finishes loading, and the window closes itself when the browser heads to the completion
 * address.
 */
using Standard;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace LanviRo.Light.Controls
{
	/// <summary>
	/// Interaction logic for FortumoWindow.xaml
	/// </summary>
	public partial class FortumoWindow : Window
	{
		public FortumoWindow()
		{
			InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			browser.Navigate("https://www.lanviro.com/store/items/PRO/fortumo");
		}

		void OnNavigated(object sender, NavigationEventArgs e)
		{
			// Shown only after a navigation completes.
			browser.Visibility = Visibility.Visible;
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			// The window handle exists only from this point on, so the maximize button cannot be
			// removed in the constructor.
			var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			WindowUtilities.RemoveMaximizeButton(hwnd);
			base.OnSourceInitialized(e);
		}

		void OnNavigating(object sender, NavigatingCancelEventArgs e)
		{
			// A prefix match, so any query string on the completion address still counts. The
			// navigation itself is not cancelled.
			if (e.Uri.AbsoluteUri.StartsWith("http://fortumo.lanviro.com/payment/completed"))
			{
				Properties.Settings.Default.FortumoPurchase = true;
				// Saved before closing so that the purchase flag persists.
				Properties.Settings.Default.Save();
				this.Close();
			}
		}
	}
}
