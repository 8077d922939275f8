/*
 * Grid column whose cells are created from a StoreTitleCell template.
 */
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    public class StoreTitleColumn : DataGridViewColumn
    {
        public StoreTitleColumn()
        {
            CellTemplate = new StoreTitleCell();
        }
    }
}
