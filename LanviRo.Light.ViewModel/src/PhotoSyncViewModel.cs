/*
 * Gives the generic sync-settings page its photo behaviour: photo-specific labels, and an import
 * switch stored in the settings' ImportDevicePictures flag. It reloads the import locations only
 * when the pictures root folder is the one that changed.
 */
using System.Windows.Threading;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Interfaces;

namespace LanviRo.Light.ViewModel
{
    /// <summary>
    /// Photos page: the picture sync setting and the import of the device's pictures into the
    /// chosen pictures folder. The library offers no photo lists to pick from.
    /// </summary>
    public class PhotoSyncViewModel : SyncSettingsViewModel
    {
        public PhotoSyncViewModel(ISyncSettings settings, Dispatcher dispatcher)
            : base(SettingType.Photos, settings, dispatcher)
        {
            Strings = new SyncSettingStrings
            {
                SyncCheckBox = Resources.SyncCheckBoxPhotos,
                SyncImport = Resources.SyncImportPhotos,
                SyncImportedFilesTo = Resources.SyncImportPhotosTo,
                ImportFolderPickerCaption = Resources.PhotoFolderPickerDialogCaption
            };
        }

        public override bool ImportEnabled
        {
            get { return settings.ImportDevicePictures; }
            set
            {
                // When the value doesn't change, nothing is written and no PropertyChanged is
                // raised.
                if (settings.ImportDevicePictures == value) return;
                settings.ImportDevicePictures = value;
                RaisePropertyChanged(ImportEnabledPropertyName);
            }
        }

        protected override void OnImportFolderChanged(object sender, RootFolderChangedEventArgs e)
        {
            if (!e.PicturesChangeInfo.ItemChanged)
                return;
            PopulateImportLocations();
        }

        public override void UpdateSyncSettings(ISyncSettings settings)
        {
            // The values are read from the passed-in settings. ImportEnabled, however, writes
            // through its setter into this instance's own settings field and raises a change only
            // when the flag really differs.
            SyncSetting = new Model.Implementation.SyncSetting(settings.PictureSetting);
            ImportEnabled = settings.ImportDevicePictures;
        }
    }
}
