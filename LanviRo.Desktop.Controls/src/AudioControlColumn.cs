/*
 * Fixed 30-pixel, non-resizable column whose cells use AudioControlCell.
 */
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
	public class AudioControlColumn : DataGridViewColumn
	{
		public AudioControlColumn()
		{
			CellTemplate = new AudioControlCell();
			Width = 30;
			Resizable = DataGridViewTriState.False;
		}
	}
}
