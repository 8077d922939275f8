/*
 * Holds the display strings for the sync settings. Only SyncCheckBox raises PropertyChanged, and
 * only when the new value differs. The other strings are plain auto-properties whose changes
 * bindings will not see.
 */
using GalaSoft.MvvmLight;

namespace LanviRo.Light.ViewModel {

    public class SyncSettingStrings : ViewModelBase {

        private string syncCheckBox;

        public string SyncCheckBox {
            get { return syncCheckBox; }
            set {
                // Setting the same string again returns early, so no change notification is
                // raised.
                if (syncCheckBox == value) {
                    return;
                }
                syncCheckBox = value;
                RaisePropertyChanged("SyncCheckBox");
            }
        }

        public string SyncAllRadio { get; set; }
        public string SyncSelectedItemsRadio { get; set; }
        public string SyncImport { get; set; }
        public string SyncImportedFilesTo { get; set; }
        public string ImportFolderPickerCaption { get; set; }
        public string IsEmptyMessage { get; set; }
        public string EmptyLibraryHelpUrl { get; set; }
        public string EmptyLibraryHelp { get; set; }
    }
}
