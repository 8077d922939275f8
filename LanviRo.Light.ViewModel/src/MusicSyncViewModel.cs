/*
 * Music sync settings page that adds a DRM warning the user must dismiss before the page counts as
 * initialized. When the library is ready, its playlist, album, artist and genre collections are
 * added as sync categories once, and song counts are taken only after that. While DRM content is
 * found and notifications are not stopped, Init leaves IsInitialized false, so UserAction offers
 * the dismiss action until it runs.
 */
using System;
using System.Windows.Threading;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.ViewModel
{
	public class MusicSyncViewModel : SyncSettingsViewModel
	{
		private const string DontWarnAgainPropertyName = "DontWarnAgain";

		private bool registered = false;
		private LabeledActionViewModel dismissAction;
		/// <summary>
		/// Marks that the library categories have been added. It is separate from the base
		/// IsInitialized, which tracks status and DRM state.
		/// </summary>
		private bool initialized = false;
		private bool dontWarnAgain;

		public MusicSyncViewModel(ISyncSettings settings, LibraryViewModel library, Dispatcher dispatcher)
			: base(SettingType.Music, settings, dispatcher)
		{
			this.Strings = new SyncSettingStrings
			               	{
			               		SyncAllRadio = Properties.Resources.SyncAllMusic,
								SyncSelectedItemsRadio = Properties.Resources.SyncSelectedItems,
			               		SyncCheckBox = Properties.Resources.SyncCheckBoxMusic,
			               		SyncImport = Properties.Resources.SyncImportMusic,
			               		SyncImportedFilesTo = Properties.Resources.SyncImportMusicTo,
								ImportFolderPickerCaption = Properties.Resources.MusicFolderPickerDialogCaption,
			               		IsEmptyMessage = Properties.Resources.EmptyLibraryNoMusicMessage,
								EmptyLibraryHelp = Properties.Resources.EmptyLibraryHelp,
								EmptyLibraryHelpUrl = Properties.Resources.EmptyLibraryHelpUrl
			               	};
			
			// Setting IsInitialized makes UserAction return null, and UserActionChanged tells
			// listeners to read it again. With DontWarnAgain, the shared StopDrmNotifications flag
			// sends later Init calls straight to base.Init.
			this.dismissAction =
				new LabeledActionViewModel
				{
					Label = Properties.Resources.DismissDrmWarningActionLabel,
					ActionCommand = new RelayCommand(() =>
						{
							if (DontWarnAgain)
							{
								UnregisterEvents();
								DtModel.Instance.User.StopDrmNotifications = true;
							}
							IsInitialized = true;
							FireUserActionChanged();
						})
				};

			RegisterEvents();
			Init(library);
		}

		private void RegisterEvents()
		{
			if (!registered)
			{
				DtModel.Instance.User.DrmNotificationChanged += OnDrmNotificationChanged;
				registered = true;
			}
		}

		private void UnregisterEvents()
		{
			if (registered)
			{
				DtModel.Instance.User.DrmNotificationChanged -= OnDrmNotificationChanged;
				registered = false;
			}
		}

		private void Init(LibraryViewModel library)
		{
			if (library == null)
			{
				return;
			}
			library.Initialized += (sender, e) => OnLibraryInitialized((LibraryViewModel)sender);
			library.MediaCountsChanged += (sender, e) => OnLibraryMediaCountsChanged((LibraryViewModel)sender);
			// If the library finished before these subscriptions, its Initialized event was
			// missed, so the handler runs directly.
			if (library.IsInitialized)
			{
				OnLibraryInitialized(library);
			}
		}

		private void OnLibraryMediaCountsChanged(LibraryViewModel libraryViewModel)
		{
			Post(() =>
			{
				// Counts that arrive before the categories exist are dropped, because
				// OnLibraryInitialized sets the count itself.
				if (!initialized)
				{
					return;
				}
				SyncCategories.MediaCount = libraryViewModel.SongCount;
			});
		}

		private void OnLibraryInitialized(LibraryViewModel library)
		{
			Post(() =>
			{
				if (!initialized)
				{
					AddSyncCategory(library.MusicPlaylists);
					AddSyncCategory(library.Albums);
					AddSyncCategory(library.Artists);
					AddSyncCategory(library.Genres);
					SyncCategories.MediaCount = library.SongCount;
					initialized = true;
				}
			});
		
		}

		private void OnDrmNotificationChanged(object sender, EventArgs e)
		{
			// The user object is shared, so a change to its DRM notification state dismisses this
			// page's pending warning too. With no warning pending, UserAction is null and nothing
			// runs.
			if (UserAction != null)
				UserAction.ActionCommand.Execute(null);
		}

		public override bool ImportEnabled
		{
			get { return settings.ImportDeviceMusic; }
			set
			{
				if (settings.ImportDeviceMusic == value)
				{
					return;
				}
				settings.ImportDeviceMusic = value;
				RaisePropertyChanged(ImportEnabledPropertyName);
			}
		}

		public override LabeledActionViewModel UserAction
		{
			// For example, DrmFound true with IsInitialized false returns dismissAction. DrmFound
			// false or IsInitialized true returns null.
			get { return (!DrmFound || IsInitialized) ? null : dismissAction; }
		}

		public bool DontWarnAgain
		{
			get { return dontWarnAgain; }
			set
			{
				if (dontWarnAgain == value)
				{
					return;
				}

				dontWarnAgain = value;
				RaisePropertyChanged(DontWarnAgainPropertyName);
			}
		}

		public override void Init(bool hasDrm, bool isEmpty, bool libraryErrors)
		{
			// With DRM present and notifications still wanted, IsEmpty and LibraryErrors are not
			// set, and IsInitialized stays false until the dismiss action runs.
			if (!hasDrm || DtModel.Instance.User.StopDrmNotifications)
			{
				base.Init(hasDrm, isEmpty, libraryErrors);
			}
			else
			{
				DrmFound = hasDrm;
			}
		}

		protected override void UpdateHasLists()
		{
			// Any category with items counts here, where the base rule counts only playlists.
			HasLists = syncCategories.HasAnyItems;
		}

		public override void Cleanup()
		{
			UnregisterEvents();
			base.Cleanup();
		}

		protected override void OnImportFolderChanged(object sender, RootFolderChangedEventArgs e)
		{
			if (!e.MusicChangeInfo.ItemChanged)
			{
				return;
			}
			PopulateImportLocations();
		}

		/// <summary>
		/// The base constructor calls this before this class's constructor body runs, so only base
		/// state such as the settings field is ready.
		/// </summary>
		public override void UpdateSyncSettings(ISyncSettings settings)
		{
			SyncSetting = new SyncSetting(settings.AudioSetting);
			ImportEnabled = settings.ImportDeviceMusic;
		}
	}
}
