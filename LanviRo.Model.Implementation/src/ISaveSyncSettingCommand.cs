/*
 * Declares a cancelable command carrying settable sync settings and a target device.
 */
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
	public interface ISaveSyncSettingCommand : ICancelableCommand
	{
		ISyncSettings SyncSettings { get; set; }
		IDevice Device { get; set; }
	}
}
