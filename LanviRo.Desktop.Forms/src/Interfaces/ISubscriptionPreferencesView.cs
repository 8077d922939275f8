/*
 * Declares a subscription settings view holding a download path, an auto-download flag, an error
 * label and one row per podcast. The holder fills the rows and shows the space limit together with
 * used and free space. It reads back the edited subscriptions through GetChangedSubscriptions.
 */
using System;
using System.Collections.Generic;
using Solbenex.Repository;
using System.Windows.Forms;

namespace LanviRo.Desktop.Interfaces
{
	public interface ISubscriptionPreferencesView
	{
		string DownloadPath { get; set; }

		Label ErrorLabel { get; }

		event EventHandler DownloadPathChanged;

		event EventHandler RestoreSubscriptionDownloadPath;

		bool AutoDownloadEnabled { get; set; }

		event EventHandler AutoDownloadChanged;

		event EventHandler<KeyPressEventArgs> PathKeyPressed;

		void ShowSpaceLimit(bool enableSpaceLimit, long spaceLimit, long usedSpace, long freeSpace, string errorMessage);

		void ShowSubscriptions(IList<IPodcast> subscriptions);

		void AddRow(IPodcast podcast);

		void SetErrorMessage(string message);

		void EnableSubscriptionSettings(bool enable);

		IList<IPodcast> GetChangedSubscriptions();

		void ShowProgressWheel();
	}
}
