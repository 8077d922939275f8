/*
 * Downloads an upgrader installer from UpgraderUrl into the temp folder on a pool thread. It
 * raises DownloadStarted, then rising progress percentages, then UpdateReady on the dispatcher.
 * UpgraderFilePath is set only after a complete download. Cancel sets a flag that the next
 * progress callback turns into a CancelException, which ends the download as unsuccessful with no
 * error code.
 */
using System;
using System.Threading;
using System.IO;
using System.Net;
using System.Windows.Threading;
using Solbenex.Components.Common;

namespace LanviRo.Light.Command
{
	public class UpdateAppCommand : DtBaseCommand
	{
		/// <summary>
		/// Error code used when no HTTP status or WebException status applies, as on cancellation
		/// or unexpected exceptions.
		/// </summary>
		public const int NO_ERROR_CODE = -1;
		
		public event EventHandler<UpdateAppEventArgs> UpdateReady = delegate { };
		public event EventHandler DownloadStarted = delegate { };
		public event EventHandler<ProgressChangedEventArgs> DownloadProgress = delegate { };
		
		public string UpgraderUrl {get; set;}
		public string UpgraderFilePath { get; private set; }
		
		private bool isRunning;
		private int previousProgress;
		private bool isCancelled;
		
		public UpdateAppCommand (Dispatcher dispatcher) : base (dispatcher)
		{	
		}
		
		public override bool CanExecute (object parameter)
		{		
			return !String.IsNullOrEmpty (UpgraderUrl) && Uri.IsWellFormedUriString (UpgraderUrl, UriKind.Absolute)
				&& !isRunning;
		}
		
		public override void Execute (object parameter)
		{	
			if (CanExecute (null)) {
				UpgraderFilePath = null;
				isRunning = true;
				isCancelled = false;
				FireCanExecuteChanged ();
				DownloadStarted (this, EventArgs.Empty);
				ThreadPool.QueueUserWorkItem (delegate {
					ErrorLog.Default.WriteMessage ("Starting upgrade");
					bool succeeded = false;
					int errorCode = NO_ERROR_CODE;
					Uri url = new Uri (UpgraderUrl);
					// The file is named after the last segment of the URL path, so a path ending
					// in /setup.exe is saved as setup.exe in the temp folder.
					string outFileName = Path.GetFileName (url.AbsolutePath);
					string folder = Path.GetTempPath ();
					string outFilePath = Path.Combine (folder, outFileName);
					HttpWebRequest r = CommandUtilities.CreateHttpRequest (url);
					try {
						if (File.Exists (outFilePath)) {
							File.Delete (outFilePath);
						}
						using (HttpWebResponse response = (HttpWebResponse)r.GetResponse()) {
							if (response.StatusCode < HttpStatusCode.OK || response.StatusCode >= HttpStatusCode.MultipleChoices) {
								// A non-2xx status is reported as its numeric HTTP code, and no
								// file is written.
								errorCode = (int)response.StatusCode;
							} else {
								using (Stream input = response.GetResponseStream()) {
									using (Stream output = File.OpenWrite (outFilePath)) {
										StreamUtility.CopyStream (input, output, response.ContentLength, ProgressUpdate);
										output.Flush();
										succeeded = true;
										UpgraderFilePath = outFilePath;
									}
								}
							}
						}
					}
					catch (CancelException) {
						ErrorLog.Default.WriteError ("User cancelled the upgrader download");
					}
					catch (WebException e) {
						ErrorLog.Default.WriteError (e, "Failed to download upgrader");
						// Web failures report the numeric WebExceptionStatus instead of an HTTP
						// code.
						errorCode = (int)e.Status;
					}
					catch (Exception e) {
						ErrorLog.Default.WriteError (e, "Failed to download upgrader");
					}
					Post (
						new Action (delegate {
							isCancelled = false;
							isRunning = false;
							FireCanExecuteChanged ();
							UpdateReady (this, new UpdateAppEventArgs (succeeded, errorCode));
						})
					);
				});
			}
		}
		
		/// <summary>
		/// Called by the copy loop on the worker thread, so the CancelException thrown here aborts
		/// CopyStream from inside.
		/// </summary>
		void ProgressUpdate (double percentComplete)
		{
			if (isCancelled) {
				throw new CancelException();
			}
			Post (
				new Action (delegate {
					// percentComplete is a fraction, so 0.4567 gives 45. An event fires only when
					// the value rises, so a later 0.451 is dropped.
					int progress = Math.Min ((int)(percentComplete * 100), 100);
					if (progress > previousProgress) {
						DownloadProgress (this, new ProgressChangedEventArgs (progress));
						previousProgress = progress;
					}
				})
			);
		}
		
		public void Cancel()
		{
			isCancelled = true;
		}
	}
}
