/*
 * Keeps the media database in step with outside libraries in the background. StartAsync runs a
 * database update on a pool thread, then watches the iTunes library XML file and enables playlist
 * reimports that run when their preferences are saved. File changes are debounced by a one-shot
 * timer, and the watcher is paused while a device sync runs.
 */
using System.IO;
using System.Threading;
using System.Windows.Input;
using Solbenex.Components.Common;
using Solbenex.Components.iTunes;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Light.Command
{
	public class DatabaseUpdater : DisposableBase
	{	
		/// <summary>
		/// Quiet period after the last file change before iTunes changes are adopted.
		/// </summary>
		private const int DELAY = 7000; // 7 seconds
		
		/// <summary>
		/// Lock for the watcher, the timer, the sync subscriptions and isDisposed.
		/// </summary>
		private object that = new object ();
		private FileSystemWatcher iTunesWatcher;
		private Timer delayTimer;
		private volatile bool isDisposed;
		private ICommand reimportITunes;
		private ICommand reimportWmp;
		
		public void StartAsync()
		{
			ThreadPool.QueueUserWorkItem (delegate {
				(new UpdateDatabaseCommand()).Execute ();
				ObserveITunes ();
				reimportITunes = new ReimportCommand (PLImporterID.ITunes);
				reimportWmp = new ReimportCommand (PLImporterID.WMP);
				DtModel.Instance.UserPreferences.PreferencesSaved += OnUserPreferencesSaved;
			});
		}
		
		void OnUserPreferencesSaved (object sender, PreferencesSavedEventArgs e)
		{
			// DirtyItems is a bit mask of changed preferences; a reimport runs only when its flag
			// changed and the preference is now enabled.
			if ((e.DirtyItems & (long)DirtyUserPreferences.RefreshITunesPlaylists) > 0) {
				if (DtModel.Instance.UserPreferences.RefreshITunesPlaylists) {
					reimportITunes.Execute (null);
				}
			}
			if ((e.DirtyItems & (long)DirtyUserPreferences.RefreshWmpPlaylists) > 0) {
				if (DtModel.Instance.UserPreferences.RefreshWmpPlaylists) {
					reimportWmp.Execute (null);
				}	
			}
		}
		
		public void Stop()
		{
			lock (that) {
				SyncExecutor.Instance.SyncStart -= OnSyncStart;
				SyncExecutor.Instance.SyncError -= OnSyncError;
				SyncExecutor.Instance.SyncCanceled -= OnSyncCanceled;
				SyncExecutor.Instance.SyncCompleted -= OnSyncCompleted;
				
				if (iTunesWatcher != null) {
					iTunesWatcher.EnableRaisingEvents = false;
					iTunesWatcher.Dispose();
					iTunesWatcher = null;
				}
				if (delayTimer != null) {
					delayTimer.Dispose();
					delayTimer = null;
				}
			}
		}
		
		private void Suspend()
		{
			lock (that) {
				if (iTunesWatcher != null) {
					iTunesWatcher.EnableRaisingEvents = false;
				}
			}
		}
		
		private void Resume()
		{
			lock (that) {
				if (iTunesWatcher != null) {
					iTunesWatcher.EnableRaisingEvents = true;
				}
			}
		}
		
		private void ObserveITunes()
		{
			lock (that) {
				// If Dispose runs before the pool thread gets here, no subscription or watcher is
				// created.
				if (isDisposed) {
					return;
				}
				SyncExecutor.Instance.SyncStart += OnSyncStart;
				SyncExecutor.Instance.SyncError += OnSyncError;
				SyncExecutor.Instance.SyncCanceled += OnSyncCanceled;
				SyncExecutor.Instance.SyncCompleted += OnSyncCompleted;
				
				string iTunesXmlFilePath = XmlLibrary.XmlLibraryFilePath;
				if (File.Exists (iTunesXmlFilePath)) {
					string folder = Path.GetDirectoryName (iTunesXmlFilePath);
					string file = Path.GetFileName (iTunesXmlFilePath);
					// Created stopped; ITunesXmlFileChanged arms it, so it fires only after the
					// file has been quiet for DELAY.
					delayTimer = new Timer (delegate { 
						DtModel.Instance.MediaLibrary.AdobtITunesChanges();
					}, null, Timeout.Infinite, Timeout.Infinite);
					iTunesWatcher = new FileSystemWatcher (folder, file);
					iTunesWatcher.Changed += ITunesXmlFileChanged;
					iTunesWatcher.EnableRaisingEvents = true;
				}
			}
		}
		
		private void ITunesXmlFileChanged (object sender, FileSystemEventArgs e)
		{
			if (e.ChangeType == WatcherChangeTypes.Deleted || e.ChangeType == WatcherChangeTypes.Renamed) {
				Stop ();
			}
			// Changes during a sync are ignored, and the watcher is also suspended from SyncStart
			// until the sync ends.
			if (SyncExecutor.Instance.Running) {
				return;
			}
			// Restarting the one-shot timer on each change merges a burst of writes into one
			// adoption seven seconds after the last write.
			delayTimer.Change (DELAY, Timeout.Infinite);
		}
		
		private void OnSyncCompleted (object sender, SyncResultEventArgs e)
		{
			Resume();
		}

		private void OnSyncCanceled (object sender, DeviceEventArgs e)
		{
			Resume();
		}
		
		private void OnSyncError (object sender, SyncErrorEventArgs e)
		{
			Resume();
		}

		private void OnSyncStart (object sender, DeviceEventArgs e)
		{
			Suspend();
		}
		
		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				lock (that) {
					// The flag makes repeated Dispose calls run Stop only once.
					if (!isDisposed) {
						Stop ();
						isDisposed = true;
					}
				}
			}
		}
	}
}
