/*
 * Removes a set of media either from a playlist or from the library, and reports the outcome
 * through RemoveMediaResult. With a playlist, entries are removed by id on a pool thread and the
 * playlist is then updated in the library. Without one, a three-button dialog offers three
 * choices: remove from the library (marked as deleted only), move to the trash (removed from disk
 * and library), or cancel. The chosen deletion is queued as a command on the AsyncExecutor. Stop
 * clears every field the controller holds.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;

using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.PersistentMediaLibrary;

using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
	class RemovePLMediaController : IController
	{
		/// <summary>
		/// Raised once at the end of Start with the result: Left for remove, Middle for trash,
		/// anything else for cancel.
		/// </summary>
		public event EventHandler<TriStateEventArgs> RemoveMediaResult = delegate { };

		private string title;
		private string message;
		private IPlaylist playlist;
		private ICollection<IMedia> media2Delete;

		public RemovePLMediaController( string title, string message, IPlaylist playlist, ICollection<IMedia> media2Delete )
		{
			this.title = title;
			this.message = message;
			this.playlist = playlist;
			this.media2Delete = media2Delete;
		}

		#region IController Members

		public void Start()
		{
			TriState result;
			// With a playlist no question is asked: removal runs on a pool thread and Yes is
			// reported (Left) at once, before it finishes.
			if ( playlist != null )
			{
				result = TriState.Left;
				ThreadPool.QueueUserWorkItem( x => RemoveFromPlaylistOrLibrary() );
			}
			else
			{
				result = ShowDialog();
				switch ( result )
				{
					case TriState.Left:
						RemoveFromPlaylistOrLibrary();
						break;
					case TriState.Middle:
						MoveToTrash();
						break;
					// Any other result, such as the right-hand cancel, just clears the held state.
					default:
						Stop();
						break;
				}
			}
			RemoveMediaResult( this, new TriStateEventArgs( result ) );
		}

		public void Stop()
		{
			title = null;
			message = null;
			playlist = null;
			media2Delete = null;
		}

		#endregion

		private TriState ShowDialog()
		{
			ThreeButtonDialog dialog = new ThreeButtonDialog {
																 Title = title,
																 Message = message
															 };

			if ( playlist == null )
			{
				dialog.ButtonLeft = Properties.Resources.RemoveFromLibraryButtonLabel;
			}
			else
			{
				dialog.ButtonLeft = playlist is IPodcast ? Properties.Resources.RemoveFromPodcastButtonLabel : Properties.Resources.RemoveFromPlaylistButtonLabel;
			}
			dialog.ButtonMiddle = Properties.Resources.MoveToTrashButtonLabel;
			dialog.ButtonRight = Properties.Resources.CancelCaption;

			LightBox lightBox = new LightBox( DTInject.Kernel.Get<IMainFormView>() );
			// Only the right-hand cancel button is passed alongside the dialog.
			return lightBox.ShowLightBox( dialog, null, dialog.btnRight );
		}

		private void MoveToTrash()
		{
			DeletePLMediaCommand removeCommand = new DeletePLMediaCommand( media2Delete, DeleteOption.RemoveFromDiskAndLibrary );
			DTInject.Kernel.Get<AsyncExecutor>().AddCommand( removeCommand );
		}

		private void RemoveFromPlaylistOrLibrary()
		{
			// Without a playlist, the items are gathered into one command that only marks them
			// deleted. With one, each item is removed from the playlist, and the playlist is
			// updated once on a pool thread afterwards.
			IList<IMedia> mediaToRemove = new List<IMedia>();
			foreach ( IMedia media in media2Delete )
			{
				if ( playlist == null )
				{
					mediaToRemove.Add( media );
				}
				else
				{
					RemoveFromPlaylist( playlist, media );
				}
			}
			if ( playlist == null )
			{
				DeletePLMediaCommand removeCommand = new DeletePLMediaCommand( mediaToRemove, DeleteOption.MarkAsDeletedOnly );
				DTInject.Kernel.Get<AsyncExecutor>().AddCommand( removeCommand );
			}
			else
			{
				ThreadPool.QueueUserWorkItem( x => DtModel.Instance.MediaLibrary.UpdatePlaylist( playlist ) );
			}
		}

		private static void RemoveFromPlaylist( IPlaylist playlist, IIdHolder media )
		{
			// itemToRemove tracks the index of the current item, so RemoveAt drops the first id
			// match. Returning at once stops enumerating the list that was just changed, so only
			// that first copy is removed.
			int itemToRemove = 0;
			foreach ( IMedia item in playlist.Media )
			{
				if ( media.Id.Equals( item.Id ) )
				{
					playlist.Media.RemoveAt( itemToRemove );
					return;
				}
				itemToRemove++;
			}
		}
	}
}
