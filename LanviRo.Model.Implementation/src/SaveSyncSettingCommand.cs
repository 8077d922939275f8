/*
 * Writes a device's sync settings to two places: a local file serialized with BinaryFormatter, and
 * the device's media repository as a binary record keyed by the current user's ID. A null device
 * makes the command do nothing; missing settings or a read-only repository throw before either
 * write.
 */
using System;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using System.Runtime.Serialization.Formatters.Binary;
using Solbenex.Components.Common;
using System.IO;

namespace LanviRo.Model.Implementation {
	public class SaveSyncSettingCommand : CancelableCommandBase, ISaveSyncSettingCommand {
		
		public IDevice Device { get; set; }

		public ISyncSettings SyncSettings { get; set; }

		public SaveSyncSettingCommand() {
		}

		public SaveSyncSettingCommand(IDevice device) {
			Device = device;
		}

		protected override void ExecuteCommand() {
			if (Device == null) {
				return;
			}

			if (Device.SyncSettings == null) {
				throw new InvalidOperationException("SyncSettings cannot be NULL");
			}

			if (Device.MediaRepository.ReadOnly) {
				throw new InvalidOperationException("Device is Readonly");
			}

			ErrorLog.Default.WriteMessage("Saving sync settings locally and on device.");

			// A failure writing the local file is logged and swallowed, so the repository write
			// still runs; FileMode.Create replaces any existing file.
			try {
				using (var fs = new FileStream(Device.GetSyncSettingsFilePath(), FileMode.Create, FileAccess.Write)) {
					var formatter = new BinaryFormatter();
					formatter.Serialize(fs, Device.SyncSettings);
				}
			}
			catch(Exception ex) {
				ErrorLog.Default.WriteError(ex, String.Empty);
			}

			var repoStore = Device.MediaRepository as IRecordStorage;
			var serializer = new RecordStorageSerializer(repoStore);
			serializer.Set<ISyncSettings>(DtModel.Instance.User.Id, Device.SyncSettings, RecordStorageSerializer.SerializeFormat.Binary);
		}
	}
}
