/*
 * Saves subscription preferences first, then the general preferences model, which saves and
 * notifies only if it has changes. The start-on-device-connect flag is written to the registry,
 * and the device helper is started or shut down, only when the flag differs from the stored value.
 */
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controllers;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Command
{
	internal class SavePreferencesCommand : CancelableCommandBase
	{
		private readonly IUserPreferencesModel preferencesModel;
		private readonly SubscriptionPreferencesController subscriptionPrefs;
		private readonly IWindowsRegistryUserPreferencesModel registryPrefs;
		private bool startOnConnect;

		internal SavePreferencesCommand(IWindowsRegistryUserPreferencesModel registryPrefs,
			IUserPreferencesModel preferencesModel,
			SubscriptionPreferencesController subscriptionPrefs,
			bool startOnConnect)
		{
			this.preferencesModel = preferencesModel;
			this.subscriptionPrefs = subscriptionPrefs;
			this.startOnConnect = startOnConnect;
			this.registryPrefs = registryPrefs;
		}

		protected override void ExecuteCommand()
		{

			subscriptionPrefs.Save();

			preferencesModel.SaveAndNotifyIfDirty();

			// Comparing first means an unchanged setting neither rewrites the registry nor starts
			// or stops the helper.
			if ( registryPrefs.StartOnDeviceConnect != startOnConnect )
			{
				registryPrefs.StartOnDeviceConnect = startOnConnect;
				registryPrefs.Save();
				// True starts the helper and false shuts it down, matching the value just saved.
				StartOrShutdownDeviceHelper(startOnConnect);
			}
		}

		private static void StartOrShutdownDeviceHelper(bool startOnConnect)
		{
			if ( startOnConnect )
				DeviceHelperManager.StartDeviceHelper();
			else
				DeviceHelperManager.ShutdownDeviceHelper();
		}
	}
}
