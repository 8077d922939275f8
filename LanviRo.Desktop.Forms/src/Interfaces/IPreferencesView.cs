/*
 * Declares a preferences dialog that holds three root media folder paths and checkbox options for
 * library scanning, playlist refresh, startup and sync behaviour. It opens on a chosen
 * PreferencesPage. It raises events for save, cancel, load, path edits, key presses in the path
 * fields and clicks on the info labels. In return it accepts per-folder error messages,
 * restore-default links, and saving progress or errors.
 */
using System;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
	public interface IPreferencesView
	{
		string VideosPath { get; set; }

		string PicturesPath { get; set; }

		string MusicPath { get; set; }

		bool ScanITunesChecked { get; set; }

		bool RefreshITunesPlaylistsChecked { get; set; }

		bool ScanWmpChecked { get; set; }

		bool RefreshWMPPlaylistsChecked { get; set; }

		bool StartOnConnectChecked { get; set; }

		bool SyncOnStartChecked { get; set; }

		bool HideSyncAlerts { get; set; }

        bool ShowAdvancedSyncOptions { get; set; }

		bool ShowTopNewReleases { get; set; }

		void Show(PreferencesPage preferencesPage);

		void SelectTab(PreferencesPage preferencesPage);

		event EventHandler Save;

		event EventHandler Cancel;

		event EventHandler Loaded;
	
		event EventHandler PicturesPathTextChanged;
		
		event EventHandler VideosPathTextChanged;

		event EventHandler MusicPathTextChanged;
	
		event EventHandler PicturesInfoLabelClicked;
		
		event EventHandler VideosInfoLabelClicked;

		event EventHandler MusicInfoLabelClicked;

		event EventHandler<KeyPressEventArgs> PathKeyPressed;

		void SetErrorMessage(string message, RootFolder rootFolder);

		void SetRestoreDefaultLink(RootFolder rootFolder);

		void ShowSavingProgress();

		void HideSavingProgress();

		void ShowSavingError(string message);
	}
}
