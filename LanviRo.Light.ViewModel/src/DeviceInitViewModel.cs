/*
 * Placeholder settings view model for the device settings type: every query returns null or false,
 * and Init and UpdateSyncSettings do nothing.
 */
using System;
using LanviRo.Model.Interfaces;
using GalaSoft.MvvmLight;
using LanviRo.Light.ViewModel.Properties;

namespace LanviRo.Light.ViewModel
{
	public class DeviceInitViewModel : ViewModelBase, ISettingsViewModel
	{
		public event EventHandler UserActionChanged = delegate { };

		public SettingType SettingType
		{
			get { return SettingType.Device; }
		}

		public ISyncSetting GetUpdatedSettings()
		{
			return null;
		}

		public void UpdateSyncSettings(ISyncSettings settings)
		{
		}

		public void Init(bool hasDrm, bool isEmpty, bool libraryErrors)
		{
		}

		public LabeledActionViewModel UserAction
		{
			get { return null; }
		}

		public bool IsSyncEnabled
		{
			get { return false; }
		}

		public bool ImportEnabled
		{
			get { return false; }
		}
	}
}
