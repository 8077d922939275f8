/*
 * Shows a diagnostics dialog and, when the user presses send, reads the email address, message and
 * sensitive-data choice from it on the calling thread. It then builds and sends a troubleshooting
 * package on a background thread, reporting the sending state, the sent state or the exception
 * message back to the dialog.
 */
using System;
using Solbenex.Components.Common;
using LanviRo.Desktop.Controls.WPF;
using LanviRo.Model.Implementation;
using System.Threading;

namespace LanviRo.Desktop
{
	class DiagnosticsDialogController
	{

		private readonly DiagnosticsDialog dialog = new DiagnosticsDialog();

		public DiagnosticsDialogController()
		{
			dialog.SendButtonClicked += OnSendButtonClicked;
			dialog.CancelButtonClicked += OnCancelButtonClicked;
		}

		public bool? ShowDialog()
		{
			return dialog.ShowDialog();
		}

		private void OnSendButtonClicked()
		{
			// The dialog values are read here, before the thread starts, so the worker lambda only
			// captures these locals and never reads the dialog's inputs itself.
			var includeSensitiveData = dialog.IncludeSensitiveInformation;
			var userEmailAddress = dialog.UserEmailAddress;
			var message = dialog.AdditionalInformation;
			var thread = new Thread(obj => SendDebugFiles(userEmailAddress, message, includeSensitiveData));

			// As a background thread it does not keep the process alive if the application exits
			// while the package is being sent.
			thread.IsBackground = true;
			thread.Start();
		}

		private void OnCancelButtonClicked()
		{
			dialog.Close();
		}

        private void SendDebugFiles(string userEmailAddress, string message, bool includeSensitiveData)
		{
            try
            {
                dialog.ShowSending();

                var diagnostics = new Diagnostics(DtModel.Instance);

                diagnostics.SendTroubleshootingPackage(userEmailAddress, message, includeSensitiveData);

                dialog.ShowSent();

                // Leaves the sent state visible for one second before the dialog begins closing.
                System.Threading.Thread.Sleep(1000);

                dialog.BeginClose();
            }
            catch (Exception ex)
            {
                dialog.ShowError(ex.Message);
            }
		}
	}
}
