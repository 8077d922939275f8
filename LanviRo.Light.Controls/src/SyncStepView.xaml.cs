#region Imports

using System.Windows.Controls;

#endregion

namespace LanviRo.Light.Controls
{
	/// <summary>
	/// 	Interaction logic for SyncStepView.xaml
	/// </summary>
	public partial class SyncStepView : UserControl
	{
		#region Constructors

		#region Public

		/// <summary>
		/// 	Constructor.
		/// </summary>
		public SyncStepView()
		{
			// Builds the tree declared in the XAML; it must run before the control is used.
			InitializeComponent();
		}

		#endregion

		#endregion
	}
}
