#region Imports

using System.Windows.Controls;

#endregion

namespace LanviRo.Light.Controls
{
	#region SyncSettingsView

	/// <summary>
	/// 	Interaction logic for SyncSettingsView.xaml
	/// </summary>
	public partial class SyncSettingsView : UserControl
	{
		#region Constructors

		#region Public

		/// <summary>
		/// 	Constructor.
		/// </summary>
		public SyncSettingsView()
		{
			InitializeComponent();
		}

		#endregion

		#endregion

		#region Event Handlers

		#region Private

		/// <summary>
		/// 	Raised when the warning animation has completed.
		/// </summary>
		private void OnWarningAnimationComplete(object sender, System.EventArgs e)
		{
			// Never null, because the backing field starts with an empty handler, so the event can
			// be raised without a null check.
			_warningShown(this, e);
		}

		#endregion

		#endregion

		#region Events

		#region Public

		/// <summary>
		/// 	Raised when the warning about the Music library being replaced is shown.
		/// </summary>
		public event System.EventHandler WarningShown
		{
			add { _warningShown += value; }
			remove { _warningShown -= value; }
		}

		#endregion

		#endregion

		/// <summary>
		/// Starts with a no-op handler so the event always has at least one target, even with no
		/// subscribers.
		/// </summary>
		private System.EventHandler _warningShown = delegate { };
	}

	#endregion
}
