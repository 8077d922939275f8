/*
 * Restores media previously deleted from the library after the user confirms in a dialog.
 * CreateAsyncExecutorProgressView must be called before the command runs, because it creates the
 * dialog that ExecuteCommand uses. The worker fetches the deleted items, shows a summary, and
 * blocks on a ManualResetEvent until a dialog event records the choice and releases it. A restore
 * starts only when the choice is Restore and there is at least one item; its progress is reported
 * through AsyncProgress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Command
{
	public class RestoreDeletedMediaCommand : CancelableCommandBase, ICancelableAsyncCommand, IOperationFormatStrings
	{
		private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
		private RestoreDeletedMediaDialog restoreDeletedMediaDialog;
		/// <summary>
		/// Signalled by the dialog event handlers to release the worker waiting in ExecuteCommand;
		/// a new one is created on every run.
		/// </summary>
		private ManualResetEvent continueRestore;
		private bool restoreDeleted;

		public RestoreDeletedMediaCommand()
		{
			persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
		}

		protected override void ExecuteCommand()
		{
			ICollection<IMedia> deletedItems = persistentMediaLibraryModel.GetDeletedMedia();
			// If the command is canceled during the fetch, the dialog step is skipped, but the
			// dialog is still told the restore is done.
			if (!IsCanceled)
			{
				var message = string.Format(Forms.Properties.Resources.MediaRestoreConfirmationInstructions,
				                            deletedItems.Count, Environment.NewLine + Environment.NewLine);
				var restoreMedia = deletedItems.Count > 0;
				continueRestore = new ManualResetEvent(false);
				restoreDeletedMediaDialog.StateSelected += OnStateSelected;
				restoreDeletedMediaDialog.Restore += OnRestore;
				restoreDeletedMediaDialog.ShowResults(restoreMedia ? message : Forms.Properties.Resources.MediaRestoreNothingToDo,
				                                      restoreMedia);
				continueRestore.WaitOne();
				if (restoreDeleted && deletedItems.Count > 0)
				{
					restoreDeletedMediaDialog.ShowRestoring();
					var importProgress = new PLProgress(ImportProgressDelegate, deletedItems.Count);
					persistentMediaLibraryModel.RestoreDeletedMedia(deletedItems, importProgress);
				}
			}
			restoreDeletedMediaDialog.RestoreDone();
		}

		private void ImportProgressDelegate(PLProgress plProgress, string file, int index, int total)
		{
			string status;
			// A null file name, or an index at or past the total, means the per-file work is over,
			// so the committing status is shown instead of a file name.
			if (file == null || index >= total)
			{
				status = Forms.Properties.Resources.CommittingAdditions;
			}
			else
			{
				status = Path.GetFileName(file);
			}
			AsyncProgress(this, new AsyncProgressEventArgs(status, index, total, this));
			plProgress.Cancel = IsCanceled;
		}

		private void OnRestore(object sender, EventArgs e)
		{
			// Consent is recorded before the event is set, so the released worker reads the
			// updated value.
			restoreDeleted = true;
			continueRestore.Set();
		}

		private void OnStateSelected(object sender, TriStateEventArgs e)
		{
			// Only Left, the Restore button's side, counts as consent. Any other choice still
			// releases the waiting worker without restoring.
			restoreDeleted = e.State == TriState.Left;
			continueRestore.Set();
		}

		#region Disposable Methods

		/// <summary>
		/// Closes the wait event and disposes the dialog only when called from Dispose; the
		/// finalizer path releases nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (continueRestore != null)
				{
					continueRestore.Close();
					continueRestore = null;
				}
				if (restoreDeletedMediaDialog != null)
				{
					restoreDeletedMediaDialog.Dispose();
					restoreDeletedMediaDialog = null;
				}
			}
		}

		~RestoreDeletedMediaCommand()
		{
			Dispose(false);
		}

		#endregion

		#region ICancelableAsyncCommand Members

		public event EventHandler<AsyncProgressEventArgs> AsyncProgress = delegate { };

		public IAsyncExecutorProgressView CreateAsyncExecutorProgressView()
		{
			restoreDeletedMediaDialog = new RestoreDeletedMediaDialog();
			restoreDeletedMediaDialog.Title = Forms.Properties.Resources.MediaRestoreConfirmationMessage;
			return restoreDeletedMediaDialog;
		}

		public string OperationOnItemXofYTotal
		{
			get { return Forms.Properties.Resources.RestoreDeletedOperationOnItemXofYTotal; }
		}
		#endregion
	}
}
