/*
 * Declares the contracts a device view model and a per-media settings view model must meet, plus a
 * flag set for list position. Settings view models are initialised with DRM, empty-library and
 * library-error flags. They hand back their current sync setting, expose a user action whose
 * changes are signalled by an event, and accept replacement sync settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Drawing;
using GalaSoft.MvvmLight.Threading;

namespace LanviRo.Light.ViewModel
{
    // I'd love to turn this into an attribute, but Xaml isn't cool with that
    [Flags]
    public enum ListPosition
    {
        /// <summary>
        /// Each value is a separate bit, so positions can be combined, for example Front | Back
        /// gives 0x05.
        /// </summary>
        Front = 0x01, InBetween = 0x02, Back = 0x04
    }

    public interface IDeviceViewModel
    {
        string DeviceId { get; }
        string DeviceName { get; }
        bool IsDeviceMounted { get; }
        SettingType SelectedSettingType { get; set; }
        bool IsDntp { get; }
        bool IsWindowVisible { get; set; }
        BitmapSource Icon { get; }
    }

    public interface ISettingsViewModel : INotifyPropertyChanged, ICleanup
    {
        SettingType SettingType { get; }
        ISyncSetting GetUpdatedSettings();
        /// <summary>
        /// Receives the three library conditions that implementations use to set up their state
        /// before the page is shown.
        /// </summary>
        void Init(bool hasDrm, bool isEmpty, bool libraryErrors);
        LabeledActionViewModel UserAction { get; }
        event EventHandler UserActionChanged;
        bool IsSyncEnabled { get; }
        void UpdateSyncSettings(ISyncSettings settings);
        bool ImportEnabled { get; }
    }
}
