/*
 * Implements a pop-up view that a caller drives through the explicit IFriendSelector methods and
 * that reports user actions back through its events. The caller passes friend sources to Show,
 * which fills the source combo and the parallel friendSourceList. Every combo selection change
 * raises SourceSelected with the matching source, and the log-in, cancel and log-out buttons raise
 * LogOn, LogOnCancel and LogOff with the same lookup. Once friends arrive through AddRange, the
 * picker replaces the login panel, and its Selected and Unselected events are forwarded while the
 * handlers are attached between Load and Close. Losing focus or pressing Escape only hides the
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// Pop-up form for picking friends from one friend source. friendSourceList is kept
    /// index-aligned with friendSourceCombo.Items, so every lookup by SelectedIndex depends on both
    /// lists being filled together.
    /// </summary>
    public sealed class FriendSelector : Form, IFriendSelector
    {
        /// <summary>
        /// Pixels added below the log-in button's top when the progress wheel is placed beside that
        /// button.
        /// </summary>
        private const int ProgressWheelTopMargin = 1;
        /// <summary>
        /// Null whenever no wheel is on the form. AddProgressWheel creates it and
        /// RemoveProgressWheel disposes it and sets it back to null, so HideProgress uses the null
        /// check to tell whether there is anything to remove.
        /// </summary>
        private ProgressWheel progressWheel;
        /// <summary>
        /// Selected and Unselected are re-raised from friendPicker while the picker handlers are
        /// attached, and the sender stays the picker.
        /// </summary>
        public event EventHandler<SourceFriendEventArgs> Selected;
        public event EventHandler<SourceFriendEventArgs> Unselected;
        /// <summary>
        /// Raised on every combo selection change with friendSourceList at the new index, which is
        /// null when the placeholder entry is chosen.
        /// </summary>
        public event EventHandler<FriendSourceEventArgs> SourceSelected;
        /// <summary>
        /// LogOn and LogOff carry the source selected in the combo at the moment of the click.
        /// </summary>
        public event EventHandler<FriendSourceEventArgs> LogOn;
        public event EventHandler<FriendSourceEventArgs> LogOff;
        public event EventHandler LogOnCancel;
        /// <summary>
        /// Parallel to friendSourceCombo.Items: entry i is the source shown as item i. It is set to
        /// null on Close.
        /// </summary>
        private IList<IFriendSource> friendSourceList = new List<IFriendSource>();

        private System.ComponentModel.IContainer components;
        private FriendPicker friendPicker;
        private ExtendedTableLayoutPanel topPanel;
        private ComboBox friendSourceCombo;
        private Label contactsFrom;
        private ExtendedPanel loginPanel;
        private ExtendedButton loginButton;
        private ExtendedButton cancelLogin;
        private TextBox password;
        private TextBox userName;
        private Label userNameLabel;
        private Label passwordLabel;
        private Label loginInformation;
        private ExtendedButton logoutButton;
        private ExtendedPanel logoPanel;
        private Label informationLabel;
        private ExtendedPanel emailInfoPane;
        private Label email;
        private ExtendedTableLayoutPanel tblLogos;
        private ExtendedPanel pnlGoogleLogo;
        private ExtendedPanel pnlYahooLogo;
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// InitString runs after InitializeComponent, so its localized captions replace any text
        /// that resources.ApplyResources put on the same controls.
        /// </summary>
        public FriendSelector()
        {
            InitializeComponent();
            InitString();
        }

        /// <summary>
        /// Picker handlers are attached on Load and detached in IFriendSelector.Close, so each
        /// attach has one matching detach.
        /// </summary>
        private void FriendSelector_Load(object sender, EventArgs e)
        {
            RegisterEvents();
        }

        /// <summary>
        /// UserName and Password read and write the text boxes directly. SetDefaultView clears both
        /// boxes, while ShowHideLogOnControls clears only the user name and HideControls clears
        /// only the password.
        /// </summary>
        public string UserName
        { get { return userName.Text; } set { userName.Text = value; } }

        public string Password
        { get { return password.Text; } set { password.Text = value; } }

        /// <summary>
        /// Goes false after a deactivation or Escape hides the form, even though the form still
        /// exists and can be shown again.
        /// </summary>
        public bool FormVisible
        {
            get
            {
                return Visible;
            }
        }


        /// <summary>
        /// The form is placed before it is shown, so it first appears at its final position. A null
        /// friendSources leaves the combo and friendSourceList as they are and only moves and shows
        /// the form.
        /// </summary>
        void IFriendSelector.Show(IEnumerable<IFriendSource> friendSources, Point location)
        {
            SetLocation(location);
            if (friendSources != null)
            {
                FillSourceCombo(friendSources);
            }
            Show();
        }

        /// <summary>
        /// Hands the friends and the selectedFriends string to the picker, then swaps the login
        /// panel out for the picker.
        /// </summary>
        void IFriendSelector.AddRange(IList<ISourceFriend> sourceFriends, string selectedFriends)
        {
            friendPicker.AddRange(sourceFriends, selectedFriends);
            ((IFriendSelector)this).ShowHideLogOnControls(false);
        }

        /// <summary>
        /// The login panel and the friend picker are shown one at a time, never both. The user name
        /// is cleared here but the password is not.
        /// </summary>
        void IFriendSelector.ShowHideLogOnControls(bool show)
        {
            informationLabel.Visible = false;
            loginPanel.Visible = show;
            friendPicker.Visible = !show;
            userName.Text = string.Empty;
        }

        /// <summary>
        /// Values other than EmailAddress and Password leave the focus where it is.
        /// </summary>
        void IFriendSelector.Focus(FriendSelectorViewControl friendSelectorViewControl)
        {
            if (friendSelectorViewControl == FriendSelectorViewControl.EmailAddress)
            {
                userName.Focus();
            }
            else if (friendSelectorViewControl == FriendSelectorViewControl.Password)
            {
                password.Focus();
            }
        }

        /// <summary>
        /// AddProgressWheel reads friendSourceList at the selected combo index, so a source must be
        /// selected and Close must not have run yet.
        /// </summary>
        void IFriendSelector.ShowProgress()
        {
            AddProgressWheel();
            ProgressWheel.ShowProgressWheel(progressWheel);
        }

        /// <summary>
        /// Does nothing when no wheel exists, so it may be called without an earlier ShowProgress.
        /// </summary>
        void IFriendSelector.HideProgress()
        {
            if (progressWheel != null)
            {
                ProgressWheel.HideProgressWheel(progressWheel);
                RemoveProgressWheel();
            }
        }

        void IFriendSelector.EnableDisableLogOnButton(bool enable)
        {
            loginButton.Enabled = enable;
        }

        /// <summary>
        /// The text appears in the red label inside the login panel. Typing non-blank text in
        /// either box clears it again.
        /// </summary>
        void IFriendSelector.ShowLogOnMessage(string message)
        {
            loginInformation.Text = message;
        }

        void IFriendSelector.ShowHideLogOffButton(bool show)
        {
            logoutButton.Visible = show;
        }

        /// <summary>
        /// Setting SelectedIndex to its current value raises no SelectedIndexChanged, so when index
        /// 0 is already selected the handler is called directly and SourceSelected still fires.
        /// </summary>
        void IFriendSelector.SetDefaultView()
        {
            if (friendSourceCombo.SelectedIndex != 0)
            {
                friendSourceCombo.SelectedIndex = 0;
            }
            else
            {
                friendSourceCombo_SelectedIndexChanged(friendSourceCombo, null);
            }
            // Both boxes are cleared after the SourceSelected handlers have run, so anything those
            // handlers wrote into them is wiped.
            userName.Text = string.Empty;
            password.Text = string.Empty;
        }

        void IFriendSelector.ShowHideLogoPanel(bool show)
        {
            logoPanel.Visible = show;
        }

        /// <summary>
        /// Hides the login panel but leaves the picker's visibility alone. ShowHideLogOnControls
        /// hides this label again.
        /// </summary>
        void IFriendSelector.ShowMessage(string message)
        {
            informationLabel.Text = message;
            if (!informationLabel.Visible)
            {
                informationLabel.Visible = true;
            }
            if (loginPanel.Visible)
            {
                loginPanel.Visible = false;
            }
        }

        /// <summary>
        /// Keeps the typed user name, and leaves the logo panel and the information label as they
        /// are.
        /// </summary>
        void IFriendSelector.HideControls()
        {
            loginInformation.Text = string.Empty;
            friendPicker.Visible = false;
            logoutButton.Visible = false;
            loginPanel.Visible = false;
            password.Text = string.Empty;
        }

        /// <summary>
        /// Handlers are detached before ClearAll, so anything the picker raises while clearing is
        /// not forwarded.
        /// </summary>
        void IFriendSelector.Close()
        {
            // Calling Close on a form opened with Show also disposes it, so the instance cannot be
            // shown again after this method.
            friendSourceList = null;
            UnRegisterEvents();
            friendPicker.ClearAll();
            Close();
        }

        void IFriendSelector.Hide()
        {
            // Only hides the form, so the source lists and picker handlers stay in place for a
            // later Show.
            Hide();
        }
        private void InitString()
        {
            contactsFrom.Text = LanviRo.Desktop.Forms.Properties.Resources.ShowContactsFrom;
            userNameLabel.Text = LanviRo.Desktop.Forms.Properties.Resources.EmailAddress;
            passwordLabel.Text = LanviRo.Desktop.Forms.Properties.Resources.PasswordCaption;
            loginButton.Text = LanviRo.Desktop.Forms.Properties.Resources.LogIn;
            cancelLogin.Text = LanviRo.Desktop.Forms.Properties.Resources.CancelCaption;
            logoutButton.Text = LanviRo.Desktop.Forms.Properties.Resources.LogOut;
        }

        /// <summary>
        /// Places the form so its right edge sits at location.X. For example, location (500, 200)
        /// and width 300 give Left 200 and Top 200.
        /// </summary>
        private void SetLocation(Point location)
        {
            Top = location.Y;
            Left = location.X - Width;
        }

        /// <summary>
        /// A null source becomes the placeholder caption at index 0 of both lists, ahead of the
        /// real sources. Non-null sources keep their order after it.
        /// </summary>
        private void FillSourceCombo(IEnumerable<IFriendSource> friendSources)
        {
            foreach (var friendSource in friendSources)
            {
                if (friendSource == null)
                {
                    // Each null source is inserted at the front. For example, sources [A, null, B]
                    // give combo items [Select, A, B] and list entries [null, A, B], so the
                    // indexes stay aligned.
                    friendSourceCombo.Items.Insert(0,LanviRo.Desktop.Forms.Properties.Resources.SelectCaption);
                    friendSourceList.Insert(0, null);

                }
                else
                {
                    friendSourceCombo.Items.Add(friendSource.Caption);
                    friendSourceList.Add(friendSource);
                }
            }
            // When the index changes, this raises SelectedIndexChanged and with it SourceSelected
            // for the first entry.
            friendSourceCombo.SelectedIndex = 0;
        }

        private void friendSourceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clears the user id shown for the previously selected source before the new one is
            // announced.
            email.Text = string.Empty;
            if (SourceSelected != null)
            {
                SourceSelected(this, new FriendSourceEventArgs(friendSourceList[friendSourceCombo.SelectedIndex]));
            }
        }

        private void pnlGoogleLogo_Click(object sender, EventArgs e)
        {
            // Both logo clicks pick a source by a text match on the combo captions, so a missing
            // source leaves the selection unchanged.
            SelectFriendSource("gmail");
        }

        private void pnlYahooLogo_Click(object sender, EventArgs e)
        {
            SelectFriendSource("yahoo");
        }

        /// <summary>
        /// Selects the first combo item whose caption contains sourceCaption, ignoring case. If
        /// nothing matches, the selection is left as it is.
        /// </summary>
        private void SelectFriendSource(string sourceCaption)
        {
            for (int iIndex = 0; iIndex < friendSourceCombo.Items.Count; ++iIndex)
            {
                string sourceComboItem = friendSourceCombo.Items[iIndex].ToString();
                // For example, a caption "Gmail Contacts" contains "gmail" when case is ignored,
                // so that item is selected.
                if (sourceComboItem.IndexOf(sourceCaption, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    // Assigning an index that is already selected raises no SelectedIndexChanged,
                    // so clicking the logo of the current source does not raise SourceSelected
                    // again.
                    friendSourceCombo.SelectedIndex = iIndex;
                    break;
                }
            }
        }

        /// <summary>
        /// Losing activation hides the pop-up, so clicking outside it dismisses it without closing
        /// it.
        /// </summary>
        private void FriendSelector_Deactivate(object sender, EventArgs e)
        {
            DispatcherHelper.DoEvents();
            Hide();
        }

        private void topPanel_Paint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(Color.Black))
            {
                // Height - 1 is the last visible pixel row, so this draws a one-pixel rule along
                // the bottom edge.
                e.Graphics.DrawLine(pen, 0, topPanel.Height - 1, topPanel.Width, topPanel.Height - 1);
            }
        }

        private void userName_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only input leaves the log-on message in place. Only real text clears it.
            if (!string.IsNullOrEmpty(userName.Text.Trim()))
            {
                loginInformation.Text = string.Empty;
            }
        }

        private void password_TextChanged(object sender, EventArgs e)
        {
            // Uses the same rule as the user-name box: only non-blank input clears the log-on
            // message.
            if (!string.IsNullOrEmpty(password.Text.Trim()))
            {
                loginInformation.Text = string.Empty;
            }
        }

        /// <summary>
        /// Also wired to the password box, so Enter in either field acts like a click on the log-in
        /// button.
        /// </summary>
        private void userName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                loginButton_Click(loginButton, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The sender passed on to LogOn is the log-in button, also when Enter triggered the call.
        /// </summary>
        private void loginButton_Click(object sender, EventArgs e)
        {
            if (LogOn != null)
            {
                LogOn(sender, new FriendSourceEventArgs(friendSourceList[friendSourceCombo.SelectedIndex]));
            }
        }

        private void cancelLogin_Click(object sender, EventArgs e)
        {
            if (LogOnCancel != null)
            {
                // The click's own sender and args are passed through unchanged.
                LogOnCancel(sender, e);
            }
        }

        /// <summary>
        /// Creates the wheel only once. While one exists, later calls leave it where it is.
        /// </summary>
        private void AddProgressWheel()
        {
            if (progressWheel == null)
            {
                progressWheel = new ProgressWheel();
                progressWheel.BackColor = Color.Transparent;
                progressWheel.Grayscale = true;
                // The wheel is square and matches the button height. For example, a 24 px button
                // gives a 24×24 wheel, placed 30 px (1.25 widths) left of the button.
                progressWheel.Size = new Size(loginButton.Height, loginButton.Height);
                int topMargin, leftMargin;
                // The wheel sits beside the log-in button only for a SourceList source with the
                // login panel showing. For example, loginPanel.Top 80 and loginButton.Top 40 give
                // top 121, and Left values 10 and 100 with a 24 px wheel give left 110 - 30 = 80.
                if (friendSourceList[friendSourceCombo.SelectedIndex].Type == FriendSourceType.SourceList &&
                    loginPanel.Visible)
                {
                    topMargin = loginPanel.Top + loginButton.Top + ProgressWheelTopMargin;
                    leftMargin = loginPanel.Left + loginButton.Left -
                                     (int)(progressWheel.Width * 1.25);
                    progressWheel.Location = new Point(leftMargin, topMargin);
                }
                else
                {
                    // Puts the wheel's top-left corner, not its centre, at the middle of the form.
                    topMargin = Height / 2;
                    leftMargin = Width / 2;
                    progressWheel.Location = new Point(leftMargin, topMargin);
                }
                progressWheel.Visible = false;

                // Layout is held while the wheel is added and then run once. BringToFront puts the
                // wheel above the panels added earlier, so they do not cover it.
                SuspendLayout();
                Controls.Add(progressWheel);
                ResumeLayout(false);
                PerformLayout();
                progressWheel.BringToFront();
            }
        }

        /// <summary>
        /// Disposing the wheel also takes it out of Controls. The field is then cleared so the next
        /// ShowProgress builds a new one.
        /// </summary>
        private void RemoveProgressWheel()
        {
            if (!progressWheel.IsDisposed)
            {
                progressWheel.Dispose();
                progressWheel = null;
            }
        }

        /// <summary>
        /// The new args carry the same SourceFriend, and the sender stays the picker rather than
        /// this form.
        /// </summary>
        private void friendPicker_Unselected(object sender, SourceFriendEventArgs e)
        {
            if (Unselected != null)
            {
                Unselected(sender, new SourceFriendEventArgs(e.SourceFriend));
            }

        }

        private void friendPicker_Selected(object sender, SourceFriendEventArgs e)
        {
            if (Selected != null)
            {
                Selected(sender, new SourceFriendEventArgs(e.SourceFriend));
            }
        }

        private void logoutButton_Click(object sender, EventArgs e)
        {
            if (LogOff != null)
            {
                LogOff(sender, new FriendSourceEventArgs(friendSourceList[friendSourceCombo.SelectedIndex]));
            }
        }

        /// <summary>
        /// Called only from the Load handler. UnRegisterEvents removes the same two handlers.
        /// </summary>
        private void RegisterEvents()
        {
            friendPicker.Selected += friendPicker_Selected;
            friendPicker.Unselected += friendPicker_Unselected;
        }

        private void UnRegisterEvents()
        {
            friendPicker.Selected -= friendPicker_Selected;
            friendPicker.Unselected -= friendPicker_Unselected;
        }

        /// <summary>
        /// KeyPreview is on, so Escape reaches this handler even when a child control has focus.
        /// </summary>
        private void FriendSelector_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape hides the form like a deactivation does, keeping its state for the next Show.
            if (e.KeyCode == Keys.Escape)
            {
                Hide();
            }
        }

		/// <summary>
		/// Public but not part of IFriendSelector. It reads UserId from the selected source, so a
		/// real source must be selected when show is true.
		/// </summary>
		public void ShowHideEmailInfoPanel(bool show)
		{
			emailInfoPane.Visible = show;
			// When the info pane is shown, the picker takes the login panel's slot. When it is
			// hidden, the picker moves up by the pane's height.
			if (show)
			{
				email.Text = friendSourceList[friendSourceCombo.SelectedIndex].UserId;
				friendPicker.Top = loginPanel.Top; 
				friendPicker.Height = loginPanel.Height;
			}
			else
			{
				email.Text = string.Empty;
				// For example, loginPanel.Top 100 and a 20 px pane put the picker at Top 80, and
				// the picker takes the logo panel's height.
				friendPicker.Top = loginPanel.Top - emailInfoPane.Height;
				friendPicker.Height = logoPanel.Height;
			}
		}

        /// <summary>
        /// components is disposed first, then base.Dispose disposes the child controls, including a
        /// progress wheel still on the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree, takes sizes, positions and texts from the form's resource file
        /// by control name, and wires the handlers. Both text boxes send KeyDown to
        /// userName_KeyDown, and KeyPreview lets the form see Escape first. Controls added earlier
        /// to a parent are drawn in front of those added later.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FriendSelector));
            this.informationLabel = new Label();
            this.loginPanel = new ExtendedPanel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.password = new TextBox();
            this.userName = new TextBox();
            this.userNameLabel = new Label();
            this.passwordLabel = new Label();
            this.loginButton = new ExtendedButton();
            this.cancelLogin = new ExtendedButton();
            this.loginInformation = new Label();
            this.emailInfoPane = new ExtendedPanel();
            this.email = new Label();
            this.topPanel = new ExtendedTableLayoutPanel();
            this.logoutButton = new ExtendedButton();
            this.contactsFrom = new Label();
            this.friendSourceCombo = new ComboBox();
            this.logoPanel = new ExtendedPanel();
            this.tblLogos = new ExtendedTableLayoutPanel();
            this.pnlGoogleLogo = new ExtendedPanel();
            this.pnlYahooLogo = new ExtendedPanel();
            this.friendPicker = new FriendPicker();
            this.loginPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.emailInfoPane.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.logoPanel.SuspendLayout();
            this.tblLogos.SuspendLayout();
            this.SuspendLayout();
            // 
            // informationLabel
            // 
            this.informationLabel.BackColor = Color.Transparent;
            resources.ApplyResources(this.informationLabel, "informationLabel");
            this.informationLabel.Name = "informationLabel";
            // 
            // loginPanel
            // 
            this.loginPanel.Controls.Add(this.tableLayoutPanel1);
            this.loginPanel.Controls.Add(this.loginInformation);
            resources.ApplyResources(this.loginPanel, "loginPanel");
            this.loginPanel.Name = "loginPanel";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.userNameLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.passwordLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.password, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.userName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.loginButton, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cancelLogin, 2, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // password
            // 
            resources.ApplyResources(this.password, "password");
            this.tableLayoutPanel1.SetColumnSpan(this.password, 2);
            this.password.Name = "password";
            this.password.UseSystemPasswordChar = true;
            this.password.TextChanged += new EventHandler(this.password_TextChanged);
            this.password.KeyDown += new KeyEventHandler(this.userName_KeyDown);
            // 
            // userName
            // 
            resources.ApplyResources(this.userName, "userName");
            this.tableLayoutPanel1.SetColumnSpan(this.userName, 2);
            this.userName.Name = "userName";
            this.userName.TextChanged += new EventHandler(this.userName_TextChanged);
            this.userName.KeyDown += new KeyEventHandler(this.userName_KeyDown);
            // 
            // userNameLabel
            // 
            resources.ApplyResources(this.userNameLabel, "userNameLabel");
            this.userNameLabel.Name = "userNameLabel";
            // 
            // passwordLabel
            // 
            resources.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
            // 
            // loginButton
            // 
            resources.ApplyResources(this.loginButton, "loginButton");
            this.loginButton.BackColor = Color.Transparent;
            this.loginButton.BackColorEnd = Color.FromArgb(206, 206, 208);
            this.loginButton.BackColorStart = Color.FromArgb(236, 237, 239);
            this.loginButton.BorderColor = Color.FromArgb(152, 156, 162);
            this.loginButton.ButtonType = ButtonType.Normal;
            this.loginButton.CornerRadius = 4f;
            this.loginButton.FlatAppearance.BorderColor = Color.FromArgb(1, 236, 237, 239);
            this.loginButton.FlatAppearance.BorderSize = 0;
            this.loginButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.loginButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.loginButton.Image = null;
            this.loginButton.Name = "loginButton";
            this.loginButton.ToggleState = State.Normal;
            this.loginButton.UseVisualStyleBackColor = false;
            this.loginButton.Click += new EventHandler(this.loginButton_Click);
            // 
            // cancelLogin
            // 
            resources.ApplyResources(this.cancelLogin, "cancelLogin");
            this.cancelLogin.BackColor = Color.Transparent;
            this.cancelLogin.BackColorEnd = Color.FromArgb(206, 206, 208);
            this.cancelLogin.BackColorStart = Color.FromArgb(236, 237, 239);
            this.cancelLogin.BorderColor = Color.FromArgb(152, 156, 162);
            this.cancelLogin.ButtonType = ButtonType.Normal;
            this.cancelLogin.CornerRadius = 4f;
            this.cancelLogin.DialogResult = DialogResult.Cancel;
            this.cancelLogin.FlatAppearance.BorderColor = Color.FromArgb(1, 236, 237, 239);
            this.cancelLogin.FlatAppearance.BorderSize = 0;
            this.cancelLogin.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.cancelLogin.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.cancelLogin.Image = null;
            this.cancelLogin.Name = "cancelLogin";
            this.cancelLogin.Text = LanviRo.Desktop.Forms.Properties.Resources.CancelCaption;
            this.cancelLogin.ToggleState = State.Normal;
            this.cancelLogin.UseVisualStyleBackColor = false;
            this.cancelLogin.Click += new EventHandler(this.cancelLogin_Click);
            // 
            // loginInformation
            // 
            this.loginInformation.ForeColor = Color.Red;
            resources.ApplyResources(this.loginInformation, "loginInformation");
            this.loginInformation.Name = "loginInformation";
            // 
            // emailInfoPane
            // 
            this.emailInfoPane.Controls.Add(this.email);
            resources.ApplyResources(this.emailInfoPane, "emailInfoPane");
            this.emailInfoPane.Name = "emailInfoPane";
            // 
            // email
            // 
            resources.ApplyResources(this.email, "email");
            this.email.Name = "email";
            // 
            // topPanel
            // 
            resources.ApplyResources(this.topPanel, "topPanel");
            this.topPanel.Controls.Add(this.logoutButton, 2, 0);
            this.topPanel.Controls.Add(this.contactsFrom, 0, 0);
            this.topPanel.Controls.Add(this.friendSourceCombo, 1, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Paint += new PaintEventHandler(this.topPanel_Paint);
            // 
            // logoutButton
            // 
            resources.ApplyResources(this.logoutButton, "logoutButton");
            this.logoutButton.BackColor = Color.Transparent;
            this.logoutButton.BackColorEnd = Color.FromArgb(206, 206, 208);
            this.logoutButton.BackColorStart = Color.FromArgb(236, 237, 239);
            this.logoutButton.BorderColor = Color.FromArgb(152, 156, 162);
            this.logoutButton.ButtonType = ButtonType.Normal;
            this.logoutButton.CornerRadius = 4f;
            this.logoutButton.FlatAppearance.BorderColor = Color.FromArgb(1, 236, 237, 239);
            this.logoutButton.FlatAppearance.BorderSize = 0;
            this.logoutButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.logoutButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.logoutButton.Image = null;
            this.logoutButton.Name = "logoutButton";
            this.logoutButton.ToggleState = State.Normal;
            this.logoutButton.UseVisualStyleBackColor = false;
            this.logoutButton.Click += new EventHandler(this.logoutButton_Click);
            // 
            // contactsFrom
            // 
            resources.ApplyResources(this.contactsFrom, "contactsFrom");
            this.contactsFrom.BackColor = Color.Transparent;
            this.contactsFrom.ForeColor = SystemColors.ControlText;
            this.contactsFrom.Name = "contactsFrom";
            // 
            // friendSourceCombo
            // 
            resources.ApplyResources(this.friendSourceCombo, "friendSourceCombo");
            this.friendSourceCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.friendSourceCombo.FormattingEnabled = true;
            this.friendSourceCombo.Name = "friendSourceCombo";
            this.friendSourceCombo.SelectedIndexChanged += new EventHandler(this.friendSourceCombo_SelectedIndexChanged);
            // 
            // logoPanel
            // 
            resources.ApplyResources(this.logoPanel, "logoPanel");
            this.logoPanel.BackColor = Color.White;
            this.logoPanel.Controls.Add(this.tblLogos);
            this.logoPanel.Name = "logoPanel";
            // 
            // tblLogos
            // 
            resources.ApplyResources(this.tblLogos, "tblLogos");
            this.tblLogos.Controls.Add(this.pnlGoogleLogo, 0, 0);
            this.tblLogos.Controls.Add(this.pnlYahooLogo, 0, 1);
            this.tblLogos.Name = "tblLogos";
            // 
            // pnlGoogleLogo
            // 
            resources.ApplyResources(this.pnlGoogleLogo, "pnlGoogleLogo");
            this.pnlGoogleLogo.BackColor = Color.Transparent;
            this.pnlGoogleLogo.BackgroundImage = LanviRo.Desktop.Forms.Properties.Resources.logo_google;
            this.pnlGoogleLogo.Name = "pnlGoogleLogo";
            this.pnlGoogleLogo.Click += new EventHandler(this.pnlGoogleLogo_Click);
            // 
            // pnlYahooLogo
            // 
            resources.ApplyResources(this.pnlYahooLogo, "pnlYahooLogo");
            this.pnlYahooLogo.BackColor = Color.Transparent;
            this.pnlYahooLogo.BackgroundImage = LanviRo.Desktop.Forms.Properties.Resources.logo_yahoo;
            this.pnlYahooLogo.Name = "pnlYahooLogo";
            this.pnlYahooLogo.Click += new EventHandler(this.pnlYahooLogo_Click);
            // 
            // friendPicker
            // 
            resources.ApplyResources(this.friendPicker, "friendPicker");
            this.friendPicker.Name = "friendPicker";
            // 
            // FriendSelector
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.ControlBox = false;
            this.Controls.Add(this.friendPicker);
            this.Controls.Add(this.loginPanel);
            this.Controls.Add(this.emailInfoPane);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.informationLabel);
            this.Controls.Add(this.logoPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Name = "FriendSelector";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Deactivate += new EventHandler(this.FriendSelector_Deactivate);
            this.Load += new EventHandler(this.FriendSelector_Load);
            this.KeyDown += new KeyEventHandler(this.FriendSelector_KeyDown);
            this.loginPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.emailInfoPane.ResumeLayout(false);
            this.emailInfoPane.PerformLayout();
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.logoPanel.ResumeLayout(false);
            this.tblLogos.ResumeLayout(false);
            this.tblLogos.PerformLayout();
            this.ResumeLayout(false);
        }
	}
}
