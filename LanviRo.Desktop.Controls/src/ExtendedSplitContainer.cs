using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Split container that paints double-buffered and does not keep the focus on its splitter.
    /// </summary>
    public class ExtendedSplitContainer : SplitContainer
    {
        public ExtendedSplitContainer()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
        }
    }
}
