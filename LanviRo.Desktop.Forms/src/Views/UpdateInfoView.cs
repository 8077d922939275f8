/*
 * Shows a dialog announcing a newer version, with release notes loaded in an embedded browser, and
 * passes the user's Install or Later choice to listeners through events. UpdateVersion must be set
 * before Show, because the version label reads it at that moment along with the running program's
 * own version. Show opens the dialog modally only when the release-notes address parses as a URI.
 * Downloading switches the progress wheel and the Install button and clears any shown error.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class UpdateInfoView : DTDialogBase, IUpdateInfoView
    {
        #region IUpdateInfoView Members

        public event EventHandler InstallUpdateClicked;
        public event EventHandler LaterClicked;

        public bool Updating { get; private set; }

        public string UpdateVersion { get; set; }

        public string ErrorMessage
        {
            get { return ErrorLabel.Text; }
            set
            {
                // A null message hides the label and empties it; any other value, even an empty
                // string, shows it.
                if (value != null)
                {
                    ErrorLabel.Text = value;
                    ErrorLabel.Visible = true;
                }
                else
                {
                    ErrorLabel.Text = string.Empty;
                    ErrorLabel.Visible = false;
                }
            }
        }

        private bool downloading;
        public bool Downloading
        {
            get { return downloading; }
            set
            {
                downloading = value;
                // Starting or stopping a download both clear an earlier error message.
                ErrorMessage = null;
                InstallButton.Enabled = !value;
                if (value)
                {
                    Progress.Start();
                }
                else
                {
                    Progress.Stop();
                }
                Progress.Visible = value;
            }
        }

        #endregion

        #region Constructor

        public UpdateInfoView()
        {
            InitializeComponent();
            Title = Forms.Properties.Resources.LanviRoUpdate;
            AllowResize = false;
            CanMinimize = false;
        }

        #endregion

        #region Overridden Implementation

        void IUpdateInfoView.Show(string releaseNotesURL)
        {
            ErrorMessage = null;

            VersionLabel.Text = String.Format(Forms.Properties.Resources.LanviRoUpdateNewVersion, 
                UpdateVersion, Assembly.GetEntryAssembly().GetName().Version, Environment.NewLine);
            
            // The Uri constructor throws on an unparsable address; the exception is swallowed, url
            // stays null, and the dialog is then not shown at all.
            Uri url = null;
            try
            {
                url = new Uri(releaseNotesURL);
            }
            catch
            {
            }
            if (url != null)
            {
                Browser.Navigate(url);
                ShowModal();
            }
        }

        void IUpdateInfoView.Close()
        {
            Close();
        }

        #endregion

        #region Event Handlers

        void InstallButton_Click(object sender, EventArgs e)
        {
            // Set before the event is raised and not reset here, so listeners already see it as
            // true.
            Updating = true;
            // Raised with no null check, so a handler must be subscribed before the user can
            // click.
            InstallUpdateClicked(sender, e);
        }

        private void btnLater_Click(object sender, EventArgs e)
        {
            LaterClicked(sender, e);
        }

        #endregion


        /// <summary>
        /// Gives the Install button the initial focus once the dialog has loaded.
        /// </summary>
        public override void SetFocusPostLoad()
        {
            ActiveControl = InstallButton;
            InstallButton.Focus();
        }
    }
}
