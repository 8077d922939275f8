/*
 * Shows a lightbox dialog that lists protected media by their descriptive titles and offers to
 * open a support page in the browser. Start is the only entry point. It returns early when the
 * user has opted out, unless the caller forces display. Otherwise it builds the message and song
 * list and shows the dialog over the main form view. When the dialog was not forced, it writes the
 * dialog's don't-show-again choice back into user preferences.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

using Solbenex.Components.Common;
using Solbenex.Repository;

using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
	class RemoveDRMDialogController : IController
	{
		private const string iTunesSupportUri = "http://support.apple.com/kb/HT1711";
		private readonly IMainFormView mainView;

		private readonly IUserPreferencesModel preferencesModel;
		public IWin32Window Owner { get; private set; }
		public IList<IMedia> ProtectedMedia { get; private set; }
		private readonly bool forceDisplay;

		public RemoveDRMDialogController( IWin32Window owner, IList<IMedia> protectedMedia, bool forceDisplay )
		{
			this.Owner = owner;
			this.ProtectedMedia = protectedMedia;
			this.forceDisplay = forceDisplay;

			this.preferencesModel = DtModel.Instance.UserPreferences;
			mainView = DTInject.Kernel.Get<IMainFormView>();
		}

		#region IController Members

		public void Start()
		{
			// A forced display ignores the saved opt-out held in DontShowDRMDialogOnSync.
			if ( !forceDisplay && preferencesModel.DontShowDRMDialogOnSync )
				return;

			RemoveDRMDialog dialog = new RemoveDRMDialog {
														Title = Properties.Resources.RemoveDRMDialogTitle,
													 };

			// Null entries are skipped. Each remaining item adds its title and a line break, so a
			// non-empty list ends with a newline.
			string songs = string.Empty;
			foreach ( IMedia item in ProtectedMedia )
			{
				if ( item != null )
				{
					songs += string.Format( CultureInfo.CurrentUICulture, "{0}{1}", MediaUtil.GetDescriptiveTitle( item ), Environment.NewLine );
				}
			}
			
			if ( !string.IsNullOrEmpty( songs ) )
			{
				dialog.Songs = songs;

				string numberOfSongs;
				// The count covers the whole list. One item uses the singular resource, and three
				// items format the plural resource with 3.
				if ( ProtectedMedia.Count == 1 )
				{
					numberOfSongs = Properties.Resources.RemoveDRMDialogSong;

				}
				else
				{
					numberOfSongs = string.Format( CultureInfo.CurrentUICulture,
												   Properties.Resources.RemoveDRMDialogSongs, ProtectedMedia.Count );

				}
				dialog.Message = string.Format( CultureInfo.CurrentUICulture,
												"{0}{1}{2}{3}", Properties.Resources.RemoveDRMDialogMessage, Environment.NewLine, Environment.NewLine, numberOfSongs );
				dialog.ShowSongs = true;
				// The opt-out checkbox is offered only when the dialog was not forced.
				dialog.ShowPreferenceOption = !forceDisplay;
			}
			else
			{
				dialog.Message = Properties.Resources.RemoveDRMDialogMessage;
				dialog.ShowSongs = false;
			}

			LightBox lightBox = new LightBox( mainView );
			// The open and cancel buttons are handed to the lightbox, and a Left result is treated
			// below as the open choice.
			TriState result = lightBox.ShowLightBox( dialog,
													 dialog.btnOpenITunes,
													 dialog.btnCancel );
			if ( result == TriState.Left )
			{
				// If no browser can be opened, the address is reported in a message box instead.
				if ( !CommonFunctions.OpenBrowser( iTunesSupportUri ) )
				{
					MessageBox.Show( string.Format( CultureInfo.CurrentUICulture,
													Properties.Resources.UnableToOpenLink,
													iTunesSupportUri ) );
				}
			}
			
			// The checkbox state is stored whether or not the link was opened.
			if ( !forceDisplay )
			{
				preferencesModel.DontShowDRMDialogOnSync = dialog.DontShowAgain;
			}
		}

		public void Stop()
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
