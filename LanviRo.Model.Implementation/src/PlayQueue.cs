/*
 * Keeps a list of media, plays it through a MediaPlayer and moves through it on user commands and
 * player events. Load installs a list and a source key; playOrder maps each play position to a
 * media index, and currentIndex is a position in that order. Next, Previous and the CurrentIndex
 * setter move the position and call LoadMedia, which wraps the chosen item, opens it and raises
 * IndexChanged. End-of-presentation and open-failed events call back into Next or Previous, so
 * playback advances and skips failing items by itself.
 */
using Solbenex.Components.Common;
using Solbenex.Repository;
using System;
using System.Collections.Generic;
using LanviRo.Infrastructure;

namespace LanviRo.Model.Implementation
{
	/// <summary>
	/// Selects how Next and Previous act at the queue's ends: NoRepeat runs off and stops,
	/// RepeatSingle keeps the position, RepeatQueue wraps around.
	/// </summary>
	public enum RepeatMode
	{
		NoRepeat,
		RepeatSingle,
		RepeatQueue
	}

	public delegate void NewSourceLoadedHandler (MediaType mediaType);

	public class PlayQueue
	{
		/// <summary>
		/// Position in playOrder, not an index into mediaList; -1 means nothing is loaded, and a
		/// value at or past the end means playback ran off the queue.
		/// </summary>
		private int currentIndex = -1;

		private IList<IMedia> mediaList = new List<IMedia> ();
		/// <summary>
		/// Entry i is the mediaList index played at position i; rebuilt by SetPlayOrder whenever
		/// the list or shuffle changes.
		/// </summary>
		private readonly List<int> playOrder = new List<int> ();

		/// <summary>
		/// Wrapper built by LoadMedia for the current item; its events are forwarded only while it
		/// is this field's value.
		/// </summary>
		private Media currentMedia = null;

		private readonly object threadLock = new object ();

		private object sourceKey = null;

		private RepeatMode repeatMode;
		private bool shuffle = false;
		/// <summary>
		/// Set when an item opens and cleared by Load, so failed opens trigger skipping only after
		/// something from the current list has played.
		/// </summary>
		private bool continueOnOpenFailed = false;
		/// <summary>
		/// Direction of the automatic retry after a failed open: true after Next, false after
		/// Previous.
		/// </summary>
		private bool moveToNextOnOpenFailed = false;
		private MethodDelegate showSourceView;

		/// <summary>
		/// Failed opens since the last successful one; it caps automatic skipping.
		/// </summary>
		private int successiveOpenFailedCount;

		private readonly MediaPlayer player;

		public PlayQueue ()
		{
			// The player is given the queue's own lock object.
			player = new MediaPlayer (threadLock);
			player.EndOfPresentation += OnPlayerEndOfPresentation;
			player.Opened += OnPlayerOpened;
			player.OpenFailed += OnPlayerOpenFailed;
		}


		public MediaPlayer Player
		{
			get { return player; }
		}

		public RepeatMode RepeatMode
		{
			get
			{
				return repeatMode;
			}

			set
			{
				// Raises RepeatModeChanged only on a real change, so assigning the same mode is
				// silent.
				if (repeatMode != value)
				{
					repeatMode = value;
					repeatModeChanged (value);
				}
			}
		}

		public void ToggleRepeatMode ()
		{
			// Cycles NoRepeat, then RepeatQueue, then RepeatSingle, then back to NoRepeat.
			switch (RepeatMode)
			{
			case RepeatMode.NoRepeat:
				RepeatMode = RepeatMode.RepeatQueue;
				break;
			case RepeatMode.RepeatQueue:
				RepeatMode = RepeatMode.RepeatSingle;
				break;
			case RepeatMode.RepeatSingle:
				RepeatMode = RepeatMode.NoRepeat;
				break;
			default:
				break;
			}
		}

		public bool PlayNextOnEndOfPresentation { get; set; }

		public bool Shuffle
		{
			get
			{
				lock (threadLock)
				{
					return shuffle;
				}
			}
			set
			{
				lock (threadLock)
				{
					shuffle = value;

					// Keeps the same item current across the reorder. Example: order [2,0,1] at
					// position 1 plays item 0; turning shuffle off gives [0,1,2], and IndexOf(0)
					// moves the position to 0.
					if (currentIndex < playOrder.Count && currentIndex >= 0)
					{
						int mediaIndex = playOrder [currentIndex];
						SetPlayOrder ();
						currentIndex = playOrder.IndexOf (mediaIndex);
					}
					else
					{
						SetPlayOrder ();
					}

					shuffleChanged (value);
				}
			}
		}
			
		public void Load (IList<IMedia> mediaListArg, object loadSourceKey, MethodDelegate loadShowSourceView)
		{
			lock (threadLock)
			{
				// The source is new unless both keys are null or the old key equals the new one.
				bool newSource = (sourceKey != null) ? !sourceKey.Equals (loadSourceKey) : loadSourceKey != null;
				mediaList = new List<IMedia> (mediaListArg);
				sourceKey = loadSourceKey;
				showSourceView = loadShowSourceView;
				SetPlayOrder ();

				// Reloading the same source keeps the current item by finding its IMedia in the
				// new list; if it is gone, IndexOf gives -1, which no playOrder entry matches, so
				// the position becomes -1.
				if (!newSource && currentMedia != null)
				{
					currentIndex = GetPlayOrderIndex (mediaListArg.IndexOf (currentMedia.Impl));
				}
				else if (newSource)
				{
					currentIndex = -1;
				}
				
				// Clearing these stops open failures from auto-skipping until an item from the new
				// list opens.
				continueOnOpenFailed = false;
				successiveOpenFailedCount = 0;

				// Reports the first item's type, or MediaType.Unknown for an empty list.
				if (newSource && newSourceLoaded != null)
					newSourceLoaded (mediaListArg.Count > 0 ? mediaListArg [0].Type : MediaType.Unknown);
			}
		}

		public int CurrentIndex
		{
			get
			{
				lock (threadLock)
				{
					// Returns the media index at the current position, not the position itself.
					return (CurrentIndexIsValid () ? playOrder [currentIndex] : -1);
				}
			}
			set
			{
				lock (threadLock)
				{
					// The value is a media index; -1, or any index not in the order, maps to
					// position -1, so LoadMedia finds no item and closes the player, which is how
					// Stop works.
					currentIndex = GetPlayOrderIndex (value);
					LoadMedia ();
				}
			}
		}

		private int GetPlayOrderIndex (int mediaIndex)
		{
			return playOrder.IndexOf (mediaIndex);
		}

		public bool CurrentIndexIsValid ()
		{
			lock (threadLock)
			{
				return currentIndex >= 0 && currentIndex < mediaList.Count; 
			}
		}

		public object SourceKey
		{
			get
			{
				lock (threadLock)
				{
					return sourceKey;
				}
			}
		}

		public bool CanShowShourceView
		{
			get { return showSourceView != null; }
		}

		public void ShowSourceView()
		{
			if (CanShowShourceView)
			{
				showSourceView ();
			}
		}

		public void Clear ()
		{
			lock (threadLock)
			{
				mediaList.Clear ();
				currentIndex = -1;
			}
		}

		public void Next ()
		{
			lock (threadLock)
			{
				// Does nothing once the position is already past the end.
				if (currentIndex < mediaList.Count)
				{
					// Increment play count if media has fully played (else song skip count) once it has ended
					if (player.Media != null && Player.IsOpen)
					{
						Media currentMedia = player.Media;
						// A skip counts only after more than 2.0 played with no seek, so brief or
						// scrubbed plays change neither count.
						if (PlaybackIsNearEndofMedia ())
						{
							currentMedia.BeginUpdateMetadata (() => currentMedia.Impl.PlayCount += 1);
						}
						else if (Player.Time > 2.0 && !Player.SeekOccurred)
						{
							currentMedia.BeginUpdateMetadata (() => currentMedia.Impl.SkipCount += 1);
						}
					}

					// Under NoRepeat at the last item the position reaches the list count,
					// LoadMedia finds nothing and playback stops.
					if (RepeatMode != RepeatMode.RepeatSingle)
					{
						currentIndex++;
					}

					// repeat the queue if past the end
					if (RepeatMode == RepeatMode.RepeatQueue && currentIndex >= mediaList.Count)
					{
						currentIndex = 0;
					}

					// Any open failure from here keeps skipping forward.
					moveToNextOnOpenFailed = true;
					LoadMedia ();
				}
			}
		}

		private bool PlaybackIsNearEndofMedia ()
		{
			bool isNearEndOfMedia = false;
			if (Player.IsOpen)
			{
				// Near the end means less than 5.0 of the duration remains.
				isNearEndOfMedia = Player.Duration - Player.Time < 5.0;
			}
			return isNearEndOfMedia;
		}

		public void Previous ()
		{
			lock (threadLock)
			{
				// jump to the first song if far in the current song
				if (Player.Time >= 3.0)
				{
					// At 3.0 or more into the item, Previous restarts that item instead of moving
					// back.
					Player.Seek (0.0);
				}
				else if (currentIndex >= 0)
				{
					// Under NoRepeat at position 0 the position becomes -1 and playback stops.
					if (RepeatMode != RepeatMode.RepeatSingle)
					{
						currentIndex--;
					}

					// repeat the queue if past the start
					if (RepeatMode == RepeatMode.RepeatQueue && currentIndex < 0)
					{
						currentIndex = mediaList.Count - 1;
					}

					moveToNextOnOpenFailed = false;
					LoadMedia ();
				}
			}
		}

		public void Stop ()
		{
			CurrentIndex = -1;
		}

		private IMedia GetCurrentMedia ()
		{
			if (!CurrentIndexIsValid ())
			{
				return null;
			}

			return mediaList [playOrder [currentIndex]];
		}

		private void LoadMedia ()
		{
			try
			{
				// Detaching the old wrapper first keeps its late events from being forwarded.
				UnregisterMediaEvents (currentMedia);
				IMedia media = GetCurrentMedia ();

				// A new wrapper is built on every load, even when the same item reloads.
				currentMedia = (media != null ? new Media (media) : null);

				RegisterMediaEvents (currentMedia);

				if (currentMedia != null)
				{
					player.BeginOpen (currentMedia);

					// Immediately open the drawer
					if (DtModel.Instance.PlayerSettings.OpenDrawerOnPlayback)
					{
						DtModel.Instance.PlayerSettings.DrawerIsOpen = true;
					}
				}
				else
				{
					// No item at the position closes the player.
					player.Dispose ();
				}

				// Raised with the play position, not the media index, and with null when nothing
				// was loaded.
				indexChanged (currentIndex, currentMedia);
			}
			catch (Exception x)
			{
				// Errors are logged and not rethrown, so the calling navigation step still returns
				// normally.
				ErrorLog.Default.WriteError (x, "");
			}
		}

		private void RegisterMediaEvents (Media media)
		{
			if (media != null)
			{
				media.Updated += OnMediaUpdated;
				media.ThumbnailChanged += OnMediaThumbnailChanged;
			}
		}

		private void UnregisterMediaEvents (Media media)
		{
			if (media != null)
			{
				media.Updated -= OnMediaUpdated;
				media.ThumbnailChanged -= OnMediaThumbnailChanged;
			}
		}

		private void OnMediaUpdated (Media sender)
		{
			lock (threadLock)
			{
				// Drops events from wrappers replaced since they were raised.
				if (ReferenceEquals (sender, currentMedia))
				{
					mediaUpdated (sender);
				}
			}
		}

		private void OnMediaThumbnailChanged (Media sender, Thumbnail thumbnail)
		{
			lock (threadLock)
			{
				if (ReferenceEquals (sender, currentMedia))
				{
					mediaThumbnailChanged (sender, thumbnail);
				}
			}
		}

		private void OnPlayerEndOfPresentation (object sender, EventArgs e)
		{
			// set play position to zero
			IMedia currentMediaImpl = currentMedia.Impl;
			// Resets the resume position and stamps the last play date of the finished item.
			currentMedia.BeginUpdateMetadata (() =>
			{
				currentMediaImpl.LastPlayPosition = 0;
				currentMediaImpl.LastPlayDate = DateTime.Now;
			});


			// play next song if playing
			if (PlayNextOnEndOfPresentation)
			{
				// Next applies the repeat mode and the play or skip counting.
				Next ();
			}
			else
			{
				// close media on end of presentation if auto-advancing is off.
				if (player.Media != null)
				{
					// Without auto-advance the play count is added here, before the player is
					// closed.
					Media media = player.Media;
					media.BeginUpdateMetadata (() => media.Impl.PlayCount += 1);
				}

				player.Dispose ();
			}
		}

		private void OnPlayerOpened (object sender, EventArgs e)
		{
			continueOnOpenFailed = true;
			successiveOpenFailedCount = 0;
		}

		private void OnPlayerOpenFailed (object sender, ExceptionEventArgs e)
		{
			// Skips at most 31 times in a row: the test passes with the count at 0 through 30 and
			// fails once it reaches 31.
			if (continueOnOpenFailed && successiveOpenFailedCount <= 30)
			{
				successiveOpenFailedCount += 1;

				// Retries in the direction of the last navigation, so a run of failures moves
				// steadily one way.
				if (moveToNextOnOpenFailed)
				{
					Next ();
				}
				else
				{
					Previous ();
				}
			}
		}

		private void SetPlayOrder ()
		{
			playOrder.Clear ();
			for (int i = 0; i < mediaList.Count; i++)
			{
				playOrder.Add (i);
			}

			if (shuffle)
			{
				// Fisher–Yates shuffle: each position i swaps with a random position from i to the
				// end, making every order equally likely.
				Random r = new Random ();
				for (int i = 0; i < playOrder.Count; i++)
				{
					int swapIndex = r.Next (i, playOrder.Count);
					if (swapIndex != i)
						playOrder.SwapElements (i, swapIndex);
				}
			}
		}

		public event NewSourceLoadedHandler NewSourceLoaded
		{
			add { newSourceLoaded += value; }

			remove { newSourceLoaded -= value; }
		}

		public event MethodDelegate<int, Media> IndexChanged
		{
			add { indexChanged += value; }

			remove { indexChanged -= value; }
		}

		public event MethodDelegate<bool> ShuffleChanged
		{
			add { shuffleChanged += value; }

			remove { shuffleChanged -= value; }
		}

		public event MethodDelegate<RepeatMode> RepeatModeChanged
		{
			add { repeatModeChanged += value; }

			remove { repeatModeChanged -= value; }
		}

		public event Solbenex.Components.Common.MethodDelegate<Media> MediaUpdated
		{
			add { mediaUpdated += value; }

			remove { mediaUpdated -= value; }
		}

		public event MethodDelegate<Media, Thumbnail> MediaThumbnailChanged
		{
			add { mediaThumbnailChanged += value; }

			remove { mediaThumbnailChanged -= value; }
		}

		/// <summary>
		/// Each backing delegate starts with an empty handler, so raising it needs no null check.
		/// </summary>
		private NewSourceLoadedHandler newSourceLoaded = e =>
		{
		};

		private MethodDelegate<int, Media> indexChanged = (e, x) =>
		{
		};

		private MethodDelegate<bool> shuffleChanged = e =>
		{
		};

		private MethodDelegate<RepeatMode> repeatModeChanged = e =>
		{
		};

		private Solbenex.Components.Common.MethodDelegate<Media> mediaUpdated = e =>
		{
		};

		private MethodDelegate<Media, Thumbnail> mediaThumbnailChanged = (e, x) =>
		{
		};
	}
}
