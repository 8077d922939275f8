/*
 * Describes which of the three media root folders changed and their new paths, both as event data
 * and as input to ChangeRootDirectories.
 */
using System;

namespace LanviRo.Model.Interfaces
{
	public class RootFolderChangeInfo
	{
		public RootFolderChangeInfo( bool itemChanged, string newPath )
		{
			this.ItemChanged = itemChanged;
			// An unchanged folder never keeps a path: new RootFolderChangeInfo(false, somePath)
			// leaves NewPath empty, so check ItemChanged before using it.
			this.NewPath = itemChanged ? newPath : string.Empty;
		}

		public bool ItemChanged
		{
			get;
			private set;
		}

		public string NewPath
		{
			get;
			private set;
		}
	}

	public class RootFolderChangedEventArgs : EventArgs
	{
		public RootFolderChangeInfo VideosChangeInfo
		{
			get;
			private set;
		}

		public RootFolderChangeInfo MusicChangeInfo
		{
			get;
			private set;
		}

		public RootFolderChangeInfo PicturesChangeInfo
		{
			get;
			private set;
		}

		public RootFolderChangedEventArgs( RootFolderChangeInfo videosChangeInfo,  RootFolderChangeInfo musicChangeInfo, RootFolderChangeInfo picturesChangeInfo )
		{
			this.VideosChangeInfo = videosChangeInfo;
			this.MusicChangeInfo = musicChangeInfo;
			this.PicturesChangeInfo = picturesChangeInfo;
		}
	}

}
