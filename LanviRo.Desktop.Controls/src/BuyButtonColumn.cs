/*
 * Defines a grid column that is 30 pixels wide, cannot be resized, and uses a BuyButtonCell as its
 * cell template.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LanviRo.Desktop.Controls.Properties;

#pragma warning disable 1591
#pragma warning disable 0169
namespace LanviRo.Desktop.Controls
{
    public class BuyButtonColumn : DataGridViewColumn
    {
        public BuyButtonColumn()
            : base(new BuyButtonCell())
        {
            Width = 30;
            Resizable = DataGridViewTriState.False;
        }
    }
}
