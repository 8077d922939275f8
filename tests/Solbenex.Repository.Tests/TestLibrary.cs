using System;
using System.IO;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Tests;

namespace Solbenex.Repository.Tests
{
	/// <summary>
	/// The media library of a new user (its database made from the library's template) over a
	/// music folder in a temp folder.
	/// </summary>
	internal sealed class TestLibrary : IDisposable, IPLChangeListener, ILoadingStatus
	{
		private readonly string userId = "user-" + Guid.NewGuid().ToString("N");

		public TestLibrary()
		{
			MusicFolder = TestEnvironment.NewFolder("music");
		}

		public string MusicFolder { get; private set; }

		public PersistentLibraryRepository Repository { get; private set; }

		/// <summary>
		/// The playlists and subscriptions the library reported as created.
		/// </summary>
		public readonly System.Collections.Generic.List<IPlaylist> CreatedPlaylists = new System.Collections.Generic.List<IPlaylist>();

		/// <summary>
		/// Opens the library (the same user's at every call) and, where scan holds, scans the
		/// music folder.
		/// </summary>
		public PersistentLibraryRepository Open(bool scan = true)
		{
			Repository = new PersistentLibraryRepository(userId, this, this,
				new PLRepositoryCreateInfo { MusicPath = MusicFolder }, new UpgradeDbController());
			if (scan)
				Repository.UpdateDatabase(null, null);
			return Repository;
		}

		public string WriteMp3(string name, string title, string artist, string album)
		{
			return TestHelpers.WriteMp3(MusicFolder, name, title, artist, album);
		}

		public void Dispose()
		{
			if (Repository != null)
				Repository.Dispose();
		}

		void IPLChangeListener.CreatedMedia(IMedia media) { }
		void IPLChangeListener.UpdatedMedia(IMedia media) { }
		void IPLChangeListener.DeletedMedia(IMedia media) { }
		void IPLChangeListener.CreatedPlaylist(IPlaylist playlist) { CreatedPlaylists.Add(playlist); }
		void IPLChangeListener.UpdatedPlaylist(IPlaylist playlist) { }
		void IPLChangeListener.DeletedPlaylist(IPlaylist playlist) { }
		void IPLChangeListener.CreatedImportInfo(IImportInfo importInfo) { }
		void IPLChangeListener.UpdatedImportInfo(IImportInfo importInfo) { }
		void IPLChangeListener.DeletedImportInfo(IImportInfo importInfo) { }
		void IPLChangeListener.CreatedAlbum(IAlbum album) { }
		void IPLChangeListener.DeletedAlbum(IAlbum album) { }
		void IPLChangeListener.Error(Exception e) { throw e; }
		void ILoadingStatus.LoadingStatus(LoadingState state, string item, int percent, LibraryStatistics stats) { }
	}
}
