using System.Windows;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// Where the taskbar is: its bounds in logical units and the edge it is docked to.
    /// </summary>
    public class TaskBarLayout
    {
        public TaskBarLayout(Rect bounds, TaskBarAlignment alignment)
        {
            Bounds = bounds;
            Alignment = alignment;
        }

        public Rect Bounds { get; private set; }

        public TaskBarAlignment Alignment { get; private set; }
    }
}
