using System;
using System.Drawing;
using System.IO;
using System.Threading;
using LanviRo.Infrastructure;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
	/// <summary>
	/// This command helps with Picture View deferred loading.
	/// </summary>
	internal class PictureViewerDisplayPictureCommand : CancelableCommandBase, IPictureViewerDisplayPictureCommand
	{
		/// <summary>
		/// Loads one picture in the background. Failures are stored in Error instead of being
		/// thrown, and Image then stays null.
		/// </summary>
		private readonly IMedia media;
		private Bitmap image;
		private Exception error;
		private readonly MemoryStream buffer = new MemoryStream();

		/// <summary>
		/// Initializes a new instance of the PictureViewerDisplayPictureCommand class.
		/// </summary>
		public PictureViewerDisplayPictureCommand(IMedia media)
		{
			// Store the parameters passed in.
			this.media = media;
		}

		/// <summary>
        /// Gets the Image this display picture command picked up.
		/// </summary>
		public Bitmap Image { get { return image; } }

		/// <summary>
		/// Gets any exception thrown while the picture was being loaded.
		/// </summary>
		public Exception Error { get { return error; } }

		/// <summary>
		/// Reads the picture of the media item into memory and creates the image from it.
		/// </summary>
		protected override void ExecuteCommand()
		{
			Thread.Sleep(250);
			try
			{
				using (Stream stream = media.OpenRead())
				{
					// The whole file is copied into the buffer field, which is not disposed here.
					// GDI+ needs a Bitmap's source stream to stay open for the Bitmap's lifetime.
					StreamUtility.CopyStream(stream, buffer, 0L, (ProgressDelegate) null);
					buffer.Position = 0L;
					image = new Bitmap(buffer);
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}
	}
}
