/*
 * Declares a subscription dialog that raises Subscribe plus drag and drop events, and can show an
 * error or a busy state.
 */
using System;
using System.Windows.Forms;

namespace LanviRo.Desktop.Interfaces
{
	public interface ISubscriptionDialog
	{
		event EventHandler<SubscriptionEventArgs> Subscribe;
		
		event EventHandler<DragEventArgs> Drag;
		
		event EventHandler<DragEventArgs> Drop;
		
		void ShowError(string message);

		void Show();

		void Close();
		
		void ShowBusy();
		
		void HideBusy();
	}
}
