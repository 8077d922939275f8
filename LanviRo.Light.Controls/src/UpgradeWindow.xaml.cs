#region Imports

using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Shell;
using Standard;

#endregion

namespace LanviRo.Light.Controls
{
	#region UpgradeWindow

	/// <summary>
	/// 	Interaction logic for UpgradeWindow.xaml
	/// </summary>
	public partial class UpgradeWindow : Window
	{
		#region Static Fields

		#region Public

		/// <summary>
		/// 	Registers the specified property as an attached property.
		/// </summary>
		/// <returns> The attached property.</returns>
		public static readonly DependencyProperty ReleaseNotesUriProperty = DependencyProperty.RegisterAttached("ReleaseNotesUri", typeof(Uri), typeof(Window), new PropertyMetadata(default(Uri), OnReleaseNotesUriChanged));

		#endregion

		#endregion

		#region Static Methods

		#region Public

		/// <summary>
		/// 	Defines a static method that returns the value of the attached property.
		/// </summary>
		/// <returns> The value of the attached property.</returns>
		/// <param name="target">The target dependency property that will be retrieved.</param>
		public static Uri GetReleaseNotesUri(Window target)
		{
			return (Uri) target.GetValue(ReleaseNotesUriProperty);
		}

		/// <summary>
		/// 	Defines a static method for setting the value of the attached property.
		/// </summary>
		/// <param name="target">The target dependency property to which the property value will be set.</param>
		/// <param name="value">The value of the attached property.</param>
		public static void SetReleaseNotesUri(Window target, Uri value)
		{
			target.SetValue(ReleaseNotesUriProperty, value);
		}

		#endregion

		#region Private

		/// <summary>
		/// 	Raised when the release notes uri is changed.
		/// </summary>
		private static void OnReleaseNotesUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The owner is registered as Window, but this cast means the value may only be set on
			// an UpgradeWindow.
			var window = (UpgradeWindow) d;

			if ( e.NewValue != null )
			{
				var uri = e.NewValue as Uri;
				if ( uri != null )
				{
					// Relative URIs are ignored, and clearing the value leaves the current page as
					// it is.
					if ( uri.IsAbsoluteUri )
						window.browser.Navigate(uri);
				}
			}
		}

		#endregion

		#endregion

		#region Constructors

		#region Public

		/// <summary>
		/// 	Constructor.
		/// </summary>
		public UpgradeWindow()
		{
			InitializeComponent();
		}

		#endregion

		#endregion

		#region Event Handlers

		#region Private

		/// <summary>
		/// 	Raised when navigation is complete.
		/// </summary>
		private void OnNavigated(object sender, NavigationEventArgs e)
		{
			var uri = GetReleaseNotesUri(this);

			if ( e.Uri != null && uri != null )
			{
				// Only the last path segment is compared, so host, folders and query are ignored.
				// For example, ".../a/notes.html" and ".../b/notes.html" both match. Any other
				// page, such as an error page, hides the browser.
				var baseUri = Path.GetFileName(uri.AbsolutePath);
				var navUri  = Path.GetFileName(e.Uri.AbsolutePath);

				if ( baseUri == navUri )
					browser.Visibility = Visibility.Visible;
				else
					browser.Visibility = Visibility.Hidden;
			}
		}

		#endregion

		#region Protected

		/// <summary>
		/// 	Removes the maximize button from the title bar.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			// The window handle exists from this point on, so the maximize button is removed
			// before the window first appears.
			var helper = new WindowInteropHelper(this);
			var hwnd   = helper.Handle;

			WindowUtilities.RemoveMaximizeButton(hwnd);

			base.OnSourceInitialized(e);
		}

		#region Overrides of Window

		/// <summary>
		/// This method cancels the close event and hides the window unless the download panel is visible.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Closing is always cancelled, so the window is never destroyed and can be shown
			// again. While the download panel is visible, the window stays on screen.
			e.Cancel = true;
			if ( downloadPanel.Visibility != Visibility.Visible )
				Hide();

			// Closing handlers run here and see Cancel already set to true.
			base.OnClosing(e);
		}

		#endregion

		#endregion

		#endregion
	}

	#endregion
}
