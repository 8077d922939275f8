using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// List view that paints double-buffered; the base of the owner-drawn media lists.
    /// </summary>
    public class ExtendedListView : ListView
    {
        public ExtendedListView()
        {
            DoubleBuffered = true;
        }
    }
}
