/*
 * Asks the client data service whether a newer release exists and exposes the answer as read-only
 * properties. Each run first clears the previous result. A null reply sets NoResponseOrError.
 * Otherwise the server's version string is compared with the running product version, and the
 * reply's data is copied only when the server is newer or the comparison cannot be made.
 */
using System;
using System.Windows.Forms;
using LanviRo.Infrastructure;
using LanviRo.Services.ClientData;
using Ninject.Core;

namespace LanviRo.Desktop.Command
{
    public class CheckForUpdateCommand: CancelableCommandBase, ICheckForUpdateCommand
    {
        [Inject]
        public CheckForUpdateCommand()
        {
        }

        #region Overrides of CancelableCommandBase

        /// <summary>
        /// The current culture name and product version are sent to the service, so the reply can
        /// depend on both.
        /// </summary>
        protected override void ExecuteCommand()
        {
            ResetUpdateData();
            UpdateData updateData = ClientDataManager.UpdateCheck(Application.CurrentCulture.Name, Application.ProductVersion);
            if (updateData != null)
            {
                // double check that the server didn't return garbage
                bool isUpdate = true;
                try
                {
                    var versionThis = new Version(Application.ProductVersion);
                    var versionServer = new Version(updateData.Version);

                    isUpdate = versionServer > versionThis;
                }
                catch (Exception)
                {
                }

                if (isUpdate)
                {
                    SetUpdateData(updateData);
                }
            }
            else
            {
                NoResponseOrError = true;
            }
        }

        /// <summary>
        /// UpdateAvailable and MandatoryUpgrade copy the server's own flags. The version comparison
        /// above only decides whether they are copied at all.
        /// </summary>
        private void SetUpdateData(UpdateData updateData)
        {
            UpdateAvailable = updateData.UpdateAvailable;
            MandatoryUpgrade = updateData.UpdateRequired;
            UpdateVersion = updateData.Version;
            UpgraderURL = updateData.UpgraderURL;
            ReleaseNotesURL = updateData.ReleaseNotesURL;
            NoResponseOrError = false;
        }

        private void ResetUpdateData()
        {
            UpdateAvailable = false;
            MandatoryUpgrade = false;
            NoResponseOrError = false;
            UpdateVersion = null;
            UpgraderURL = null;
            ReleaseNotesURL = null;
        }
        #endregion

        #region Implementation of ICheckForUpdateCommand

        /// <summary>
        /// These six values describe only the most recent ExecuteCommand and are reset at its
        /// start.
        /// </summary>
        public bool UpdateAvailable
        {
            get; private set;
        }

        public string UpdateVersion
        {
            get; private set;
        }

        public string UpgraderURL
        {
            get; private set;
        }

        public string ReleaseNotesURL
        {
            get; private set;
        }

        public bool MandatoryUpgrade
        {
            get; private set;
        }

        public bool NoResponseOrError
        {
            get; private set;
        }

        #endregion
    }
}
