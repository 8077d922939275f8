/*
 * Describes a grid group that can be compared and cloned, tied to a DataGridViewColumn and holding
 * its text, value, collapsed flag, item count and height.
 */
using System;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{

    public interface IOutlookGridGroup : IComparable, ICloneable
    {
        string Text { get; set; }
        object Value { get; set; }
        bool Collapsed { get; set; }
        DataGridViewColumn Column { get; set; }
        int ItemCount { get; set; }
        int Height { get; set; }
    }

}
