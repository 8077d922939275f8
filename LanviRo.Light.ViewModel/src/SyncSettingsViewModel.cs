/*
 * Abstract base for per-media sync settings pages that keeps a working ISyncSetting in step with
 * category collections of selectable items. Each collection is keyed as playlist, album, artist or
 * genre and maps to one list of synced ids. Assigning SyncSetting pushes those lists into the
 * collections, and selection or removal events in the collections edit the lists. Import locations
 * mirror the user preferences' library sources for this media type. Choosing a different location
 * saves it on a thread-pool thread and posts any error back as WarningMessage and ImportPathError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using Solbenex.Components.Common;
using LanviRo.Light.Command;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.ViewModel
{
	public abstract class SyncSettingsViewModel : DtViewModelBase, ISettingsViewModel, INotifyPropertyChanged, ICleanup
	{
		private const string SyncActivePropertyName = "SyncActive";
		protected const string ImportEnabledPropertyName = "ImportEnabled";
		private const string HasListsPropertyName = "HasLists";
		private const string IsSyncAllPropertyName = "IsSyncAll";
		private const string IsInitializedPropertyName = "IsInitialized";
		private const string IsEmptyPropertyName = "IsEmpty";
		private const string DrmFoundPropertyName = "DrmFound";
		private const string LibraryErrorsPropertyName = "LibraryErrors";

		protected ISyncSettings settings;
		protected readonly SyncCategoriesViewModel syncCategories;
		private ISyncSetting syncSetting;
		
		private LibrarySourceError importPathError;
		
		private readonly ObservableCollection<ImportLocation> importLocations = new ObservableCollection<ImportLocation>();
		private SettingType settingType;
		private ImportLocation selectedImportLocation;
		private bool hasLists;
		private bool isSyncAll = true; //sync all by default
		private bool isInitialized;
		private bool isEmpty;
		private bool drmFound;
		private bool libraryErrors;
		private string warningMessage;

		/// <summary>
		/// The empty delegate means the event always has a handler, so FireUserActionChanged can
		/// raise it without a null check.
		/// </summary>
		public event EventHandler UserActionChanged = delegate {};

		public SyncSettingsViewModel(SettingType settingType, ISyncSettings settings, Dispatcher dispatcher)
			: base(dispatcher)
		{
			this.settingType = settingType;
			this.settings = settings;

			// Created before UpdateSyncSettings, because assigning SyncSetting runs ApplySettings
			// over these categories; none exist yet at this point.
			syncCategories = new SyncCategoriesViewModel();
			// This virtual call reaches the derived class before its constructor body runs, and it
			// relies on the settings field assigned above.
			UpdateSyncSettings(settings);

			AddPathCommand = new RelayCommand<string>(
				(path) =>
				{
					// The media type is resolved on the calling thread. Setting the source and
					// saving run on a thread-pool thread, and only a failure is posted back.
					var mediaType = VMUtilities.GetMediaTypeFor(SettingType);
					ThreadPool.QueueUserWorkItem( 
						state =>
						{
							var errors = DtModel.Instance.UserPreferences.SetLibrarySource(mediaType, path);
							DtModel.Instance.UserPreferences.SaveAndNotifyIfDirty();

							if (errors != LibrarySourceError.None)
							{
								Post(() =>
								{
									// Only PathMissing and PathTooLong have messages. Any other
									// error leaves the text empty but still sets ImportPathError.
									WarningMessage = errors == LibrarySourceError.PathMissing
													 ? Properties.Resources.FolderErrorPathMissing
													 : errors == LibrarySourceError.PathTooLong
													   ? Properties.Resources.FolderErrorPathTooLong
													   : string.Empty;
									ImportPathError = errors;
								});
							}
						});
				});

			NavigateUrlCommand = new NavigateUrlCommand();
			// Clears both values once the warning is shown, so the same error raised again still
			// changes ImportPathError and notifies listeners.
			WarningShownCommand = new RelayCommand(() =>
				{ 
					ImportPathError = LibrarySourceError.None;
					WarningMessage = string.Empty;
				});

			ImportFaqCommand = new NavigateUrlCommand(Properties.Resources.HelpBaseUrlQuestion + "023");
            DtModel.Instance.UserPreferences.RootFolderChanged += OnImportFolderChanged;

			PopulateImportLocations();
		}

		public LibrarySourceError ImportPathError
		{
			get { return importPathError; }
			set
			{
				if (importPathError == value)
				{
					return;
				}

				importPathError = value;
				RaisePropertyChanged("ImportPathError");
			}
		}

		public ISyncSetting SyncSetting
		{
			get { return syncSetting; }
			set
			{
				// A previous null setting counts as inactive, so the first assignment of an
				// enabled setting raises SyncActive.
				var wasActive = syncSetting != null && syncSetting.Enabled;
				syncSetting = value;
				// Sync all means no playlists are selected. For example, an empty SyncedPlayLists
				// makes IsSyncAll true, and one entry makes it false.
				IsSyncAll = syncSetting.SyncedPlayLists.Count <= 0;
				if (wasActive != syncSetting.Enabled)
				{
					RaisePropertyChanged(SyncActivePropertyName);
				}
				ApplySettings();
			}
		}

		private void ApplySettings()
		{
			foreach (var collection in syncCategories)
			{
				ApplySettings(collection);
			}
		}

		private void ApplySettings(CategoryItemCollection collection)
		{
			// Collections with any other key are left unchanged.
			switch (collection.Key)
			{
				case SyncCategory.Playlist:
					collection.ApplySettings(syncSetting.SyncedPlayLists);
					break;

				case SyncCategory.Album:
					collection.ApplySettings(syncSetting.SyncedAlbums);
					break;

				case SyncCategory.Genre:
					collection.ApplySettings(syncSetting.SyncedGenres);
					break;

				case SyncCategory.Artist:
					collection.ApplySettings(syncSetting.SyncedArtists);
					break;
			}
		}

		public bool SyncActive
		{
			get { return syncSetting.Enabled; }
			set
			{
				if (syncSetting.Enabled == value)
				{
					return;
				}
				syncSetting.Enabled = value;
				if (!value)
				{
					// Turning sync off clears every selection in the categories before IsSyncAll
					// is recomputed from the playlist list.
					SyncCategories.Unselect();
				}
				RaisePropertyChanged(SyncActivePropertyName);
				IsSyncAll = SyncSetting.SyncedPlayLists.Count <= 0;
			}
		}

		public SettingType SettingType
		{
			get { return settingType; }
		}

		public SyncCategoriesViewModel SyncCategories
		{
			get { return syncCategories; }
		}

		public virtual void AddSyncCategory(CategoryItemCollection collection)
		{
			if (collection == null)
			{
				return;
			}

			// A collection with the same key replaces the old one. The old handlers are detached
			// first, so the replaced collection can no longer edit the synced lists.
			var cat = syncCategories.Get(collection.Key);
			if (cat != null)
			{
				cat.ItemSelectionChanged -= OnItemSelectionChanged;
				cat.CollectionChanged -= OnCollectionChanged;
				syncCategories.Remove(cat);
			}

			// Settings are applied before the handlers are attached, so selection events raised
			// while applying are not handled here.
			ApplySettings(collection);
			syncCategories.AddCollection(collection);

			collection.ItemSelectionChanged += OnItemSelectionChanged;
			collection.CollectionChanged += OnCollectionChanged;
			UpdateHasLists();
		}

		protected virtual void OnItemSelectionChanged(object sender, ItemSelectionEventArgs e)
		{
			// An entry is added when the item becomes selected and is not listed, and removed when
			// it is deselected and listed. Other combinations leave the list as it is.
			var list = GetSyncSettingFor((CategoryItemCollection) sender);

			var playlist = new SyncPlaylist(e.Item.Id);
			if (!list.Contains(playlist))
			{
				if (e.Item.IsSelected)
				{
					list.Add(playlist);
				}
			}
			else if (!e.Item.IsSelected)
			{
				list.Remove(playlist);
			}
			RaisePropertyChanged("SyncPlaylist");
		}

		protected virtual void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// On removal only the first removed item is matched, and only its first entry by Id is
			// dropped. Every change of any kind then recomputes HasLists.
			if ((e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove) && e.OldItems.Count > 0)
			{
				var list = GetSyncSettingFor((CategoryItemCollection) sender);
				for (int i = 0; i < list.Count; i++)
				{
					var playlist = list[i];
					if (((CategoryItemViewModel) e.OldItems[0]).Id == playlist.Id)
					{
						list.RemoveAt(i);
						break;
					}
				}
			}
			UpdateHasLists();
		}

		private IList<ISyncPlaylist> GetSyncSettingFor(CategoryItemCollection collection)
		{
			switch(collection.Key)
			{
				case SyncCategory.Playlist:
					return syncSetting.SyncedPlayLists;

				case SyncCategory.Album:
					return syncSetting.SyncedAlbums;

				case SyncCategory.Artist:
					return syncSetting.SyncedArtists;

				case SyncCategory.Genre:
					return syncSetting.SyncedGenres;

				default:
					// Categories other than the four have no synced list and throw.
					throw new InvalidOperationException();
			}
		}

		public ObservableCollection<ImportLocation> ImportLocations
		{
			get { return importLocations; }
		}

		public ImportLocation SelectedImportLocation
		{
			get { return selectedImportLocation; }
			set
			{
				if (selectedImportLocation == value)
				{
					return;
				}

				// The first assignment, from null, only records the location. A later change to
				// another non-null location is passed to AddPathCommand; setting null saves
				// nothing.
				var locationSet = (selectedImportLocation != null);
				selectedImportLocation = value;

				if (locationSet &&
					(value != null))
				{
					AddPathCommand.Execute(selectedImportLocation.Location);
				}

                RaisePropertyChanged("SelectedImportLocation");
			}
		}

		public ICommand AddPathCommand { get; private set; }
		public ICommand NavigateUrlCommand { get; private set; }
		public ICommand WarningShownCommand { get; private set; }
		public ICommand ImportFaqCommand { get; private set; }

		protected void PopulateImportLocations()
		{
			// Sources are read on the calling thread, and the list is rebuilt inside Post.
			MediaType mediaType = VMUtilities.GetMediaTypeFor(settingType);
			var sources = DtModel.Instance.UserPreferences.GetLibrarySourcesFor(mediaType);
			Post(() =>
				     {
					     for (int j = 0; j < sources.Count; j++)
					     {
						     var source = sources[j];
						     // Paths match case-insensitively, and each source is then moved to
						     // its own index so the list follows the source order. For example,
						     // items [A, B, C] with sources [b, A] become [B, A, C], and then C is
						     // removed.
						     ImportLocation item = importLocations.FirstOrDefault(x => x.Location.Equals(source.Path, StringComparison.OrdinalIgnoreCase));
						     if (item == null)
						     {
							     item = new ImportLocation(source.Path, source.AddedTimeStamp);
							     importLocations.Add(item);
						     }
						     importLocations.Move(importLocations.IndexOf(item), j);
					     }

					     if (importLocations.Count > sources.Count)
					     {
						     importLocations.RemoveAt(sources.Count);
					     }

					     // Selecting the first entry goes through SelectedImportLocation. When a
					     // selection already existed and the first entry differs, its path is
					     // passed to AddPathCommand again.
					     SelectedImportLocation = importLocations[0];
				     });
		}

		public SyncSettingStrings Strings { get; protected set; }

		public bool SupportsPlaylists
		{
			get { return (syncCategories.Get(SyncCategory.Playlist) != null); }
		}

		public bool HasLists
		{
			get { return hasLists; }
			protected set
			{
				if (hasLists == value)
				{
					return;
				}

				hasLists = value;
				RaisePropertyChanged(HasListsPropertyName);
			}
		}

		protected virtual void UpdateHasLists()
		{
			// Under the base rule, lists exist only when the playlist category is present and
			// holds at least one item.
			HasLists = SupportsPlaylists &&
					   syncCategories.Get(SyncCategory.Playlist).Count > 0;
		}

		public bool IsSyncAll
		{
			get { return isSyncAll; }
			set
			{
				if (isSyncAll == value)
				{
					return;
				}

				isSyncAll = value;
				RaisePropertyChanged(IsSyncAllPropertyName);
			}
		}

		public bool IsInitialized
		{
			get { return isInitialized; }
			protected set
			{
				if (value == isInitialized)
				{
					return;
				}

				isInitialized = value;
				RaisePropertyChanged(IsInitializedPropertyName);
			}
		}

		public bool IsEmpty
		{
			get { return isEmpty; }
			private set
			{
				if (value == isEmpty)
				{
					return;
				}

				isEmpty = value;
				RaisePropertyChanged(IsEmptyPropertyName);
			}
		}

		public bool DrmFound
		{
			get { return drmFound; }
			protected set
			{
				if (value == drmFound)
				{
					return;
				}

				drmFound = value;
				RaisePropertyChanged(DrmFoundPropertyName);
			}
		}

		public bool LibraryErrors
		{
			get { return libraryErrors; }
			private set
			{
				if (value == libraryErrors)
				{
					return;
				}

				libraryErrors = value;
				RaisePropertyChanged(LibraryErrorsPropertyName);
			}
		}

		public abstract bool ImportEnabled { get; set; }

		public virtual void Init(bool hasDrm, bool isEmpty, bool libraryErrors)
		{
			// Only the first call takes effect; once IsInitialized is true, later calls change
			// nothing.
			if (!IsInitialized)
			{
				DrmFound = hasDrm;
				IsEmpty = isEmpty;
				LibraryErrors = libraryErrors;
				IsInitialized = true;
			}
		}

		public virtual bool IsSyncEnabled
		{
			get
			{
				return ImportEnabled || SyncActive;
			}
		}

		public ISyncSetting GetUpdatedSettings()
		{
			// Recomputes IsSyncAll from the current playlist list before returning a new
			// SyncSetting built from the working one.
			IsSyncAll = syncSetting.SyncedPlayLists.Count == 0;
			return new SyncSetting(syncSetting);
		}

		public virtual LabeledActionViewModel UserAction
		{
			get { return null; }
		}

		protected void FireUserActionChanged()
		{
			UserActionChanged(this, EventArgs.Empty);
		}

		public override void Cleanup()
		{
			// Only the preferences subscription is removed here; overrides call this after their
			// own cleanup.
			DtModel.Instance.UserPreferences.RootFolderChanged -= OnImportFolderChanged;
			base.Cleanup();
		}

		protected abstract void OnImportFolderChanged(object sender, RootFolderChangedEventArgs e);

		public abstract void UpdateSyncSettings(ISyncSettings settings);

		public string WarningMessage
		{
			get { return warningMessage; }
			set
			{
				if (warningMessage == value)
				{
					return;
				}

				warningMessage = value;
				RaisePropertyChanged("WarningMessage");
			}
		}
	}
}
