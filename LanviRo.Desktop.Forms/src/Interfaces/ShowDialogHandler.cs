/*
 * Delegate for a handler that shows a dialog and returns its DialogResult.
 */
using System;
using System.Windows.Forms;

namespace LanviRo.Desktop.Interfaces
{
	public delegate DialogResult ShowDialogHandler(object sender, EventArgs e);
}
