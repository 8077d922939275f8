/*
 * Adds to the base library controller a hosted UserControl, a settable media player, and commands
 * to play a playlist by id, select media, initialise the play queue and sort by track.
 */
using System.Windows.Forms;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
	public interface IPersistentLibraryController : ILibraryControllerBase, IController
	{
		UserControl ViewControl { get; }

		void PlayPlaylist(string playlistId);

		void SelectMedia(IMedia media);

		void InitializePlayQueue();

		IDTMediaPlayer MediaPlayer { get; set; }

		void SortByTrack();
	}
}
