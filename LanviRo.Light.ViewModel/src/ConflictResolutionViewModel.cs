/*
 * Drives a dialog that settles one playlist sync conflict, out of a numbered series, between the
 * desktop library and a device. The outer view model wraps a PlaylistConflict and builds one
 * PlaylistChangeViewModel per side. It preselects a side and keeps the sides' Selected flags, the
 * summary text and the Resolve command's enabled state in step with Resolution. The Resolve and
 * Skip commands apply the choice to the conflict on a thread-pool thread and then raise Resolved
 * with the choice and the ResolveAll flag. Cancel raises Resolved at once with only the cancel
 * flag set.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Input;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.ViewModel
{
	public class ConflictResolutionViewModel : ViewModelBase
	{
		private const string ResolutionPropertyName = "Resolution";
		private const string HasResolutionPropertyName = "HasResolution";
		private const string ResolveAllPropertyName = "ResolveAll";
		private const string SummaryPropertyName = "Summary";

		private Resolution resolution;
		private bool resolveAll;

		/// <summary>
		/// Initialised with an empty delegate so the RaiseResolvedEvent overloads can invoke it
		/// without a null check. Handlers run on a thread-pool thread for Resolve and Skip, but on
		/// the caller's thread for Cancel.
		/// </summary>
		public EventHandler<ResolutionEventArgs> Resolved = delegate { };

		public ConflictResolutionViewModel(PlaylistConflict conflict, int index, int total, string deviceName)
		{
			Conflict = conflict;
			Index = index;
			Total = total;
			DeviceName = deviceName;

			// The name comes from the device side first and falls back to the desktop side; if
			// both playlists are null, PlaylistName stays null.
			if (conflict.DevicePlaylist != null)
				PlaylistName = conflict.DevicePlaylist.Name;
			else if (conflict.DesktopPlaylist != null)
				PlaylistName = conflict.DesktopPlaylist.Name;

			var desktopSubCaption = "In iTunes";
			DesktopChangeVM = new PlaylistChangeViewModel(conflict.DesktopChange, conflict.DesktopPlaylist, desktopSubCaption, true);

			var deviceSubCaption = string.Format(CultureInfo.CurrentUICulture, "On {0}", deviceName);
			DeviceChangeVM = new PlaylistChangeViewModel(conflict.DeviceChange, conflict.DevicePlaylist, deviceSubCaption, false);

			ResolveCommand = new RelayCommand(() =>
			                  	{
			                  		// The command rechecks HasResolution before queuing work. The
			                  		// current Resolution is passed as the work item's state, so
			                  		// the worker applies the choice made at click time even if the
			                  		// property changes before it runs.
			                  		if (ResolveCommand.CanExecute(null))
			                  			ThreadPool.QueueUserWorkItem(x =>
			                  			                             	{
			                  			                             		var value = (Resolution)x;
			                  			                             		if (value == Resolution.UseDesktop)
			                  			                             			Conflict.ResolveUsingDesktopChange();
			                  			                             		else if (value == Resolution.UseDevice)
			                  			                             			Conflict.ResolveUsingDeviceChange();

			                  			                             		// ResolveAll is read when the worker runs, not when
			                  			                             		// the command fired.
			                  			                             		RaiseResolvedEvent(false, value, ResolveAll);
			                  			                             	}, Resolution);
			                  	},
			                  () => HasResolution);

			// Skip discards both sides' changes and reports Resolution.None, and it passes the
			// ResolveAll flag along as well.
			SkipCommand = new RelayCommand(() => ThreadPool.QueueUserWorkItem(x =>
				{
					Conflict.DisregardChanges();
					RaiseResolvedEvent(false, Light.ViewModel.Resolution.None, ResolveAll);
				}));

			// Cancel leaves the conflict untouched and uses the one-argument event form, so
			// Resolution keeps its default value and ResolveAll is false.
			CancelCommand = new RelayCommand(() => RaiseResolvedEvent(true));

			// Must come last: the Resolution setter writes to both child view models' Selected
			// flags and calls ResolveCommand.RaiseCanExecuteChanged, so those objects have to
			// exist first.
			SelectResolution();
		}

		/// <summary>
		/// A deleted side always loses to the other one; otherwise the playlist with the later
		/// CreatedDate wins. Example: a desktop playlist created after the device one gives
		/// UseDesktop, while equal dates fall through to UseDevice.
		/// </summary>
		private void SelectResolution()
		{
			if (Conflict.DesktopChange.Type == ChangeType.Deleted)
				Resolution = Resolution.UseDevice;
			else if (Conflict.DeviceChange.Type == ChangeType.Deleted)
				Resolution = Resolution.UseDesktop;
			else if (Conflict.DesktopPlaylist.CreatedDate > Conflict.DevicePlaylist.CreatedDate)
				Resolution = Resolution.UseDesktop;
			else
				Resolution = Resolution.UseDevice;
		}

		public PlaylistChangeViewModel DesktopChangeVM { get; private set; }
		public PlaylistChangeViewModel DeviceChangeVM { get; private set; }
		public RelayCommand ResolveCommand { get; private set; }
		public ICommand SkipCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }

		public Resolution Resolution
		{
			get { return resolution; }
			set
			{
				// Returning early on an unchanged value avoids repeated notifications and a
				// redundant CanExecuteChanged.
				if (value == resolution)
					return;

				resolution = value;
				// The two Selected flags mirror the choice, so they are never both true and None
				// clears both.
				DeviceChangeVM.Selected = resolution == Resolution.UseDevice;
				DesktopChangeVM.Selected = resolution == Resolution.UseDesktop;
				RaisePropertyChanged(ResolutionPropertyName);
				// Summary and HasResolution are derived from Resolution, so their notifications
				// are raised here too; RaiseCanExecuteChanged lets the Resolve button follow
				// HasResolution.
				RaisePropertyChanged(SummaryPropertyName);
				RaisePropertyChanged(HasResolutionPropertyName);
				ResolveCommand.RaiseCanExecuteChanged();
			}
		}

		public bool HasResolution
		{
			get { return Resolution != Resolution.None; }
		}

		public bool IsLast
		{
			// Index is treated as 1-based here, in Heading and in ResolveAllLabel, so the last
			// conflict of a series has Index equal to Total.
			get { return Index == Total; }
		}

		public bool ResolveAll
		{
			get { return resolveAll; }
			set
			{
				if (resolveAll == value)
					return;

				resolveAll = value;
				RaisePropertyChanged(ResolveAllPropertyName);
			}
		}

		public PlaylistConflict Conflict { get; private set; }
		public int Index { get; private set; }
		public int Total { get; private set; }
		public string DeviceName { get; private set; }
		public string PlaylistName { get; private set; }
		public string Reason
		{
			get
			{
				// Only the Modified/Modified, Deleted/Modified and Modified/Deleted pairs get
				// explanatory text. For any other pair format stays null, and because
				// concatenating null adds nothing, only the trailing prompt is returned.
				string format = null;

				var desktopChangeType = Conflict.DesktopChange.Type;
				var deviceChangeType = Conflict.DeviceChange.Type;

				if (desktopChangeType == ChangeType.Modified && deviceChangeType == ChangeType.Modified)
					format = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" has been modified in iTunes and on {1} since the last sync.", PlaylistName, DeviceName);
				else if (desktopChangeType == ChangeType.Deleted && deviceChangeType == ChangeType.Modified)
					format = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" has been removed from iTunes but was changed on {1} since the last sync.", PlaylistName, DeviceName);
				else if (desktopChangeType == ChangeType.Modified && deviceChangeType == ChangeType.Deleted)
					format = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" has been changed in iTunes but was deleted from {1} since the last sync.", PlaylistName, DeviceName);

				return format + "\n\nPick the change that you want to keep:";
			}
		}

		public string Summary
		{
			get
			{
				// Depends on both change types and on Resolution. Example: desktop Deleted, device
				// Modified and UseDesktop give the removal-from-device text. Resolution.None or an
				// unlisted pair of types leaves the summary empty.
				var summary = string.Empty;

				var desktopChangeType = Conflict.DesktopChange.Type;
				var deviceChangeType = Conflict.DeviceChange.Type;

				if (desktopChangeType == ChangeType.Modified && deviceChangeType == ChangeType.Modified)
				{
					if (Resolution == Resolution.UseDesktop)
						summary = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" from iTunes will replace the existing playlist on {1}.", PlaylistName, DeviceName);
					else if (Resolution == Resolution.UseDevice)
						summary = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" from {1} will replace the existing playlist in iTunes.", PlaylistName, DeviceName);
				}
				else if (desktopChangeType == ChangeType.Deleted && deviceChangeType == ChangeType.Modified)
				{
					if (Resolution == Resolution.UseDesktop)
						summary = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" will be removed from {1}.", PlaylistName, DeviceName);
					else if (Resolution == Resolution.UseDevice)
						summary = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" will be added to iTunes.", PlaylistName);
				}
				else if (desktopChangeType == ChangeType.Modified && deviceChangeType == ChangeType.Deleted)
				{
					// Keeping the device's deletion over a desktop change removes the playlist
					// from the desktop library, and the text states that its tracks stay.
					if (Resolution == Resolution.UseDesktop)
						summary = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" will be added to {1}.", PlaylistName, DeviceName);
					else if (Resolution == Resolution.UseDevice)
						summary = string.Format(CultureInfo.CurrentUICulture, "Playlist \"{0}\" will be removed from iTunes. No tracks will be deleted.", PlaylistName);
				}
					
				return summary;
			}
		}

		public string ResolveAllLabel
		{
			get
			{
				// The count includes the current conflict and all after it. Example: Index 3 of
				// Total 5 gives 5 - 2 = 3, shown as Apply to 3 remaining conflicts. On the last
				// one the count is 1 and the plural suffix is dropped.
				var remainingCount = Total - (Index - 1);

				return string.Format(CultureInfo.CurrentUICulture, "Apply to {0} remaining conflict{1}", remainingCount, remainingCount == 1 ? "" : "s");
			}
		}

		public string Heading
		{
			get
			{
				return string.Format(CultureInfo.CurrentUICulture, "Conflicting changes to playlist '{0}' ({1}/{2})", PlaylistName, Index, Total);
			}
		}

		/// <summary>
		/// Starts true and is changed only through the setter by outside callers, never by this
		/// class itself.
		/// </summary>
		private bool isEnabled = true;
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;

				isEnabled = value;
				RaisePropertyChanged("IsEnabled");
			}
		}

		protected void RaiseResolvedEvent(bool cancel)
		{
			Resolved(this, new ResolutionEventArgs(cancel));
		}

		protected void RaiseResolvedEvent(bool cancel, Resolution resolution, bool resolveAll)
		{
			Resolved(this, new ResolutionEventArgs(cancel, resolution, resolveAll));
		}
	}

	/// <summary>
	/// Presents one side of a conflict: the change, its playlist and the caption under it, plus the
	/// flags the dialog binds to.
	/// </summary>
	public class PlaylistChangeViewModel : ViewModelBase
	{
		private bool batchFlag;
		/// <summary>
		/// Nullable, although ConflictResolutionViewModel only ever assigns true or false.
		/// </summary>
		private bool? selected;
		private bool isDesktop;

		public Change Change { get; private set; }
		public string SubCaption { get; private set; }
		public IPlaylist Playlist { get; private set; }

		public PlaylistChangeViewModel(Change change, IPlaylist playlist, string subCaption, bool isDesktop)
		{
			Change = change;
			SubCaption = subCaption;
			Playlist = playlist;
			IsDesktop = isDesktop;
		}

		public string TrackCount
		{
			get
			{
				// A deleted side has no playlist contents to show, so the count is blank;
				// otherwise a single track is worded in the singular.
				if (Change.Type == ChangeType.Deleted)
					return string.Empty;
				
				if (Playlist.Media.Count == 1)
					return "1 track";

				return string.Format(CultureInfo.CurrentUICulture, "{0} tracks", Playlist.Media.Count);
			}
		}

		public string Timestamp
		{
			get
			{
				if (Change.Type == ChangeType.Deleted)
					return string.Empty;

				// Shows the later of ModifiedDate and CreatedDate, so a playlist that was never
				// modified still shows its creation time.
				var playlistDate = Playlist.ModifiedDate > Playlist.CreatedDate ? Playlist.ModifiedDate : Playlist.CreatedDate;
				
				var date = "unknown";
				// The general short pattern g is tried first with the current culture. If that
				// throws ArgumentOutOfRangeException, as for a date outside the culture calendar's
				// range, the invariant culture is tried. If that also fails, the text stays
				// unknown.
				try
				{
					date = playlistDate.ToString("g");
				}
				catch (ArgumentOutOfRangeException)
				{
					try
					{
						date = playlistDate.ToString("g", CultureInfo.InvariantCulture);
					}
					catch { }
				}

				return string.Format(CultureInfo.CurrentUICulture, "Modified: {0}", date);
			}
		}

		public string Caption
		{
			get
			{
				if (Change.Type == ChangeType.Deleted)
				{
					// A deletion reads Unselected only when it is a PlaylistDeleted with
					// Deselected set; any other deleted change reads Deleted.
					var deletePropagationChange = Change as PlaylistDeleted;
					var deselected = deletePropagationChange != null && deletePropagationChange.Deselected;

					if (!deselected)
						return "Deleted";

					return "Unselected";
				}

				return "Modified";
			}
		}

		public bool BatchFlag
		{
			get { return batchFlag; }
			set
			{
				if (batchFlag == value)
					return;

				batchFlag = value;
				RaisePropertyChanged("BatchFlag");
			}
		}

		public bool? Selected
		{
			get { return selected; }
			set
			{
				if (selected == value)
					return;

				selected = value;
				RaisePropertyChanged("Selected");
			}
		}

		public bool IsDesktop
		{
			get { return isDesktop; }
			set
			{
				if (isDesktop == value)
					return;

				isDesktop = value;
				RaisePropertyChanged("IsDesktop");
			}
		}
	}

	/// <summary>
	/// Carries the outcome of Resolved. The one-argument constructor is the cancel form and leaves
	/// Resolution at its default and ResolveAll false.
	/// </summary>
	public class ResolutionEventArgs : EventArgs
	{
		public bool Cancel { get; private set; }
		public Resolution Resolution { get; private set; }
		public bool ResolveAll { get; private set; }

		public ResolutionEventArgs(bool cancel)
		{
			Cancel = cancel;
		}

		public ResolutionEventArgs(bool cancel, Resolution resolution, bool resolveAll)
		{
			Cancel = cancel;
			Resolution = resolution;
			ResolveAll = resolveAll;
		}
	}
}
