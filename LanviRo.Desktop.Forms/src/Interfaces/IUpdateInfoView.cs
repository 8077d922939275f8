/*
 * Declares an update notice that shows a version, an error message and download state, opens with
 * a release notes link, and offers install or later.
 */
using System;

namespace LanviRo.Desktop.Interfaces
{
	public interface IUpdateInfoView
	{
		string UpdateVersion { get; set; }
		string ErrorMessage { get; set; }
		bool Downloading { get; set; }
		bool Updating { get; }

		event EventHandler InstallUpdateClicked;
		event EventHandler LaterClicked;

		void Show(string releaseNotesURL);
		void Close();
	}
}
