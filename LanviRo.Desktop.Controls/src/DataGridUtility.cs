/*
 * Static helper that turns a cell's bounds into a button rectangle by removing border, padding and
 * a fixed 2-pixel inset.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
	public sealed class DataGridUtility
	{
		private const int BUTTON_PADDING = 2;

		private DataGridUtility()
		{
		}

		/// <summary>
		/// Left and Top padding are doubled for both sides; e.g. cell (0,0,30,20) with no border or
		/// padding gives (2,2,26,16).
		/// </summary>
		public static Rectangle GetButtonRectangleForCell(Rectangle cellBounds, Rectangle borderRectangle, Padding padding)
		{
			Rectangle buttonBounds = cellBounds;
			buttonBounds.X += borderRectangle.X + padding.Left + BUTTON_PADDING;
			buttonBounds.Y += borderRectangle.Y + padding.Top + BUTTON_PADDING;
			buttonBounds.Height -= borderRectangle.Height + (padding.Top + BUTTON_PADDING) * 2;
			buttonBounds.Width -= borderRectangle.Width + (padding.Left + BUTTON_PADDING) * 2;
			return buttonBounds;
		}
	}
}
