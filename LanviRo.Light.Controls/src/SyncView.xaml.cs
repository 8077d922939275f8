#region Imports

using System.Windows.Controls;

#endregion

namespace LanviRo.Light.Controls
{
	#region SyncView

	/// <summary>
	/// 	Interaction logic for SyncView.xaml
	/// </summary>
	public partial class SyncView : UserControl
	{
		#region Constructors

		#region Public

		/// <summary>
		/// 	Constructor.
		/// </summary>
		public SyncView()
		{
			// Named elements such as SyncCompleteShape stay null until this call has built the
			// XAML tree.
			InitializeComponent();
		}

		#endregion

		#endregion
	}

	#endregion
}
