/*
 * Three handlers each pin layoutRoot's left margin at a fixed offset (0, -331 or -700), shifting
 * the root left by that amount; the one resetting it to 0 also raises DrawerClosed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LanviRo.Light.Controls
{
    public partial class DeviceView
    {
        public DeviceView()
        {
            InitializeComponent();
        }

        void OnDrawerCloseAnimationComplete(object sender, EventArgs e)
        {
            layoutRoot.Margin = new System.Windows.Thickness(0);
            DrawerClosed(this, e);
        }

        void OnOpenFullAnimationComplete(object sender, EventArgs e)
        {
            layoutRoot.Margin = new System.Windows.Thickness(-700, 0, 0, 0);
        }

        void OnOpenDrawerAnimationComplete(object sender, EventArgs e)
        {
            layoutRoot.Margin = new System.Windows.Thickness(-331, 0, 0, 0);
        }

        /// <summary>
        /// Starts as an empty delegate, so it can be raised without a null check even when nothing
        /// subscribes.
        /// </summary>
        public event EventHandler DrawerClosed = delegate { };
    }
}
