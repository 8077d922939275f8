/*
 * Hosts dialogs in DTDialogWindow instances in response to the main view's show, hide and close
 * events. It keeps at most one window per dialog type, keyed by the dialog's full type name. A
 * modal show of a type that is already open only activates the existing window and returns Abort,
 * while a modeless show reuses the window. Each window's Closed event routes back to the close
 * handler, which removes the entry, so the dictionary tracks only open windows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using LanviRo.Desktop.Controls.WPF;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;

namespace LanviRo.Desktop
{
	class DialogManager
	{
		private readonly Dictionary<string, DTDialogWindow> dialogWindows;
		private readonly Window dialogOwner;

		internal DialogManager(IMainFormView mainView, Window owner)
		{
			dialogWindows = new Dictionary<string, DTDialogWindow>();
			dialogOwner = owner;
			mainView.CloseDialog += mainView_CloseDialog;
			mainView.HideDialog += mainView_HideDialog;
			mainView.ShowModal += mainView_ShowModal;
			mainView.ShowModeless += mainView_ShowModeless;
		}

		private void mainView_HideDialog(object sender, EventArgs e)
		{
			string name = sender.GetType().FullName;
			// The Dictionary indexer throws KeyNotFoundException if no window of this dialog type
			// is registered.
			dialogWindows[name].Hide();
		}

		private DialogResult mainView_ShowModal(object sender, EventArgs e)
		{
			var dialog = (DTDialogBase) sender;
			DTDialogWindow dialogWindow;
			var name = dialog.GetType().FullName;
			if (dialogWindows.ContainsKey(name))
			{
				dialogWindow = dialogWindows[name];
				dialogWindow.Activate();
				// Abort tells the caller that the dialog was already open and was not shown again.
				return DialogResult.Abort;
			}
			
			dialogWindow = new DTDialogWindow(dialog);
			dialogWindow.Owner = dialogOwner;

			dialogWindow.Closed += mainView_CloseDialog;

			dialogWindows[name] = dialogWindow;
			
			dialogWindow.ShowInTaskbar = false;
			dialogWindow.IsModal = true;

			// The dialog is responsible for activating it's parent window(if null in case of main window)
			var result = dialogWindow.ShowDialog();
			// Clears the entry once the modal loop has ended, in case the Closed handler has not
			// already removed it.
			if (dialogWindows.ContainsKey(name))
				dialogWindows.Remove(name);

			// Only a true window result maps to OK; both false and null map to Cancel.
			return ((result.HasValue)&&(result.Value)) ? DialogResult.OK : DialogResult.Cancel;
		}

		private void mainView_ShowModeless(object sender, EventArgs e)
		{
			var dialog = (DTDialogBase) sender;
			var name = dialog.GetType().FullName; 
			DTDialogWindow dialogWindow;
			if (!dialogWindows.TryGetValue(name, out dialogWindow))
			{
				dialogWindow = new DTDialogWindow(dialog);
				dialogWindow.Closed += mainView_CloseDialog;
				dialogWindows[name] = dialogWindow;
			}

			dialogWindow.NeverClose = dialog.NeverClose;


			if (dialog.IsOwned)
				dialogWindow.Owner = dialogOwner;

			dialogWindow.Show();
			dialogWindow.RestoreWindow();
		}

		private void mainView_CloseDialog(object sender, EventArgs e)
		{
			DTDialogWindow dialogWindow;
			string name;
			// The sender is either the dialog itself, from the main view's CloseDialog event, or
			// the window, from its own Closed event.
			if (sender is DTDialogBase)
			{
				name = sender.GetType().FullName;
				if (!dialogWindows.TryGetValue(name, out dialogWindow))
					return;
			}
			else
			{
				dialogWindow = (DTDialogWindow)sender;
				name = dialogWindow.Dialog.GetType().FullName;
			}

			dialogWindows.Remove(name);

			// Unhooking before Close stops the Closed event that Close raises from re-entering
			// this handler.
			dialogWindow.Closed -= mainView_CloseDialog;
			dialogWindow.Close();
		}

		public void Close()
		{
			foreach (var window in dialogWindows.Values)
			{
				// Unhooked for the same reason as in mainView_CloseDialog; the dictionary is
				// cleared once after the loop instead of per window, since it cannot change while
				// being enumerated.
				window.Closed -= mainView_CloseDialog;
				window.Close();
			}
			dialogWindows.Clear();
		}
	}
}
