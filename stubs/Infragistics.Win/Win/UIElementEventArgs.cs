// Stand-in for Infragistics.Win.UIElementEventArgs and UIElementEventHandler (NetAdvantage WinForms):
// raised when the mouse enters or leaves a part of a control (a tree node row, for example).
using System;

namespace Infragistics.Win
{
    public delegate void UIElementEventHandler(object sender, UIElementEventArgs e);

    public class UIElementEventArgs : EventArgs
    {
        public UIElementEventArgs(object element)
        {
            Element = element;
        }

        /// <summary>
        /// The part the mouse entered or left, or null for the control itself.
        /// </summary>
        internal object Element { get; }
    }
}
