/*
 * Holds a text label and a settable command for one action, raising a change notification only
 * when the label really changes, so bound views refresh.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.ViewModel {
    /// <summary>
    /// Label VM to pass to the label artifacts manager
    /// </summary>
    public class LabeledActionViewModel : ViewModelBase {
        private const string LabelPropertyName = "Label";

        private string label;

        public RelayCommand ActionCommand { get; set; }

        public string Label {
            get { return label; }
            set {
                // Equal strings compare by value, so setting the same text raises no event.
                if (value == label) {
                    return;
                }

                label = value;
                RaisePropertyChanged(LabelPropertyName);
            }
        }
    }
}
