/*
 * Holds a grid's captured cell, which starts at (-1, -1), and whether to draw it pressed.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LanviRo.Desktop.Controls
{
    public class GridButtonState
    {
        public Point CapturedCell { get; set; }
        public bool ShowPressed { get; set; }

        internal GridButtonState()
        {
            CapturedCell = new Point(-1, -1);
        }
    } 
}
