using System.Windows;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// The first window of a first start (OnBoardingViewModel): the welcome, and where the playlists of an
    /// earlier version go when they must be migrated.
    /// </summary>
    public partial class OnBoardingWindow : Window
    {
        public OnBoardingWindow()
        {
            InitializeComponent();
        }
    }
}
