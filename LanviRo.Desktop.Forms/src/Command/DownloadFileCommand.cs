/*
 * Downloads the resource at Uri into the file at DestinationPath as a cancelable command. Both
 * properties must be set before execution, because ExecuteCommand reads them directly.
 */
using System;
using System.Net;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;

using Solbenex.Components.Common;

namespace LanviRo.Desktop.Command
{
	public interface IDownloadFileCommand : ICancelableCommand
	{
		Uri Uri { get; set; }
		string DestinationPath { get; set; }
		WebException Exception { get; }
	}

	public class DownloadFileCommand : CancelableCommandBase, IDownloadFileCommand
	{
		private Uri uri;
		private string destinationPath;
		private WebException exception;

		public DownloadFileCommand() {
		}

		protected override void ExecuteCommand() {
			try {
				using (WebClient client = new WebClient()) {
					client.DownloadFile(uri, destinationPath);
				}
			}
			catch (WebException ex) {
				// Only a WebException is caught and kept for callers to read through Exception.
				// Any other exception type propagates out of ExecuteCommand.
				exception = ex;
			}
		}

		public Uri Uri {
			get { return uri; }
			set { uri = value; }
		}

		public string DestinationPath {
			get { return destinationPath; }
			set { destinationPath = value; }
		}

		public WebException Exception {
			get { return exception; }
		}
	}
}
