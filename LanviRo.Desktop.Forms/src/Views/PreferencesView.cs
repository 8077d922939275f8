/*
 * Builds a modal WinForms preferences dialog. It shows library folder paths, media-player scan and
 * playlist options, and sync options, and hosts the subscription and UPnP sub-panels. A controller
 * fills the dialog through properties, opens it with Show for a chosen page, and reacts to the
 * Save, Cancel, path-change, key-press and info-label-click events, because the form makes no
 * decisions itself. The label under each path has two modes: error text, or a clickable
 * restore-default link. SetErrorMessage and SetRestoreDefaultLink switch between the modes, using
 * fonts built in the Load handler, and per-folder flags decide whether clicks are forwarded. While
 * saving, the form is disabled and a progress wheel is shown until HideSavingProgress or
 * ShowSavingError runs.
 */
using System;
using System.Windows.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Controllers;
using System.Drawing;
using System.ComponentModel;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Forms.Properties;


namespace LanviRo.Desktop.Views
{
	/// <summary>
	/// Implements IPreferencesView on top of DTDialogBase, which supplies Title, ShowModal, the
	/// resize and minimize settings, and the OnClosing override used below.
	/// </summary>
	public sealed class PreferencesView : DTDialogBase , IPreferencesView
	{
	    private IContainer components;
		private Panel mainContainerPanel;
		private LanviRo.Desktop.Controls.ExtendedButton cancelButton;
		private LanviRo.Desktop.Controls.ExtendedButton saveButton;
		private FolderBrowserDialog folderBrowserDialog;
		private TabControl tabs;
		private TabPage library;
		private TabPage advanced;
		private Panel libPanel;
		private Label lblLibraryTitle;
		private Label videosInfoLabel;
		private Label picturesInfoLabel;
		private Label musicInfoLabel;
		private LanviRo.Desktop.Controls.ExtendedButton browseVideoButton;
		private TextBox picturesPathTextBox;
		private LanviRo.Desktop.Controls.ExtendedButton browsePictureButton;
		private Label picturesPathLabel;
		private Label videosPathLabel;
		private Label musicPathLabel;
		private TextBox videosPathTextBox;
		private TextBox musicPathTextBox;
		private LanviRo.Desktop.Controls.ExtendedButton browseMusicButton;
		private Panel advPanel;
		private CheckBox chkStartOnConnect;
		private CheckBox chkShowSyncAlerts;
		private CheckBox chkSyncOnStart;
		private CheckBox chkShowAdvancedSyncOptions;
		private ToolTip toolTip;
	    private CheckBox chkShowTopNewReleases;
		/// <summary>
		/// Created in PreferencesView_Load from the info label's font. It is the same style with
		/// the underline removed and is used for error text.
		/// </summary>
		private Font errorFont;
		/// <summary>
		/// Also created in PreferencesView_Load. It is the same style with the underline added and
		/// is used when a label acts as a restore-default link.
		/// </summary>
		private Font restoreDefaultFont;
		Color enabledLinkColor = Color.Blue;
		Color disabledErrorColor = Color.Red;
	    private CheckBox scanITunes;
	    private CheckBox scanWmp;
	    private Label label1;
	    private CheckBox refreshITunesPlaylists;
	    private CheckBox refreshWMPPlaylists;
        /// <summary>
        /// Gates forwarding of music info label clicks. It starts true, so clicks are forwarded
        /// until SetErrorMessage clears it. The next two flags work the same way for pictures and
        /// videos.
        /// </summary>
        private bool musicInfoLabelEnabled = true;
        private bool picturesInfoLabelEnabled = true;
        private bool videosInfoLabelEnabled = true;
	    private TabPage subscriptions;
        private SubscriptionPreferencesPanel subscriptionPreferencesPanel1;
        private LanviRo.Desktop.Controls.ExtendedTableLayoutPanel extendedTableLayoutPanel1;
	    private TabPage upnp;
        private UPnPPreferencesView uPnPPreferencesView1;
	    private LanviRo.Desktop.Controls.ProgressWheel progressWheel;
        private bool showingUPnP;
        /// <summary>
        /// Fixed once in the constructor from the theme setting, and read by SelectTab to decide
        /// whether the subscriptions page can be chosen.
        /// </summary>
        public bool ShowingSubscriptions { get; private set; }
        /// <summary>
        /// Adding or removing the UPnP tab follows the flag, and the Contains checks keep repeated
        /// sets from adding it twice or removing it when absent. When re-added, the tab goes to the
        /// end of the tab strip.
        /// </summary>
        public bool ShowingUPnP {
            get { return showingUPnP; }
            set {
                showingUPnP = value;
                if (showingUPnP && !tabs.Controls.Contains(upnp))
                    tabs.Controls.Add(upnp);
                else if (!showingUPnP && tabs.Controls.Contains(upnp))
                    tabs.Controls.Remove(upnp);
            }
        }
		/// <summary>
		/// Each event starts with an empty delegate, so the handlers below can raise it without a
		/// null check even when nothing has subscribed.
		/// </summary>
		public event EventHandler Save = delegate{};

		public event EventHandler Cancel = delegate{};
		
		public event EventHandler Loaded = delegate{};
		
		public event EventHandler Closing = delegate{};
		
		public event EventHandler PicturesPathTextChanged = delegate{};
		
		public event EventHandler VideosPathTextChanged = delegate{};
		
		public event EventHandler MusicPathTextChanged = delegate{};
		
		public event EventHandler PicturesInfoLabelClicked = delegate{};
		
		public event EventHandler VideosInfoLabelClicked = delegate{};
		
		public event EventHandler MusicInfoLabelClicked = delegate{};

		public event EventHandler<KeyPressEventArgs> PathKeyPressed = delegate{};
		
		/// <summary>
		/// The getter trims surrounding spaces but the setter stores text as given. For example,
		/// setting " D:\Videos " reads back as "D:\Videos". The same holds for the pictures and
		/// music paths.
		/// </summary>
		public string VideosPath
		{
			get { return videosPathTextBox.Text.Trim(); }
			set { videosPathTextBox.Text = value; }
		}

		public string PicturesPath
		{
			get { return picturesPathTextBox.Text.Trim(); }
			set { picturesPathTextBox.Text = value; }
		}

		public string MusicPath
		{
			get { return musicPathTextBox.Text.Trim(); }
			set { musicPathTextBox.Text = value; }
		}
        public bool ScanITunesChecked
        {
			get { return scanITunes.Checked; }
			set { scanITunes.Checked = value; }
        }

        public bool RefreshITunesPlaylistsChecked
        {
            get { return refreshITunesPlaylists.Checked; }
            set { refreshITunesPlaylists.Checked = value; }
        }

        public bool ScanWmpChecked
        {
			get { return scanWmp.Checked; }
			set { scanWmp.Checked = value; }
        }

        public bool RefreshWMPPlaylistsChecked
        {
            get { return refreshWMPPlaylists.Checked; }
            set { refreshWMPPlaylists.Checked = value; }
        }

        public bool StartOnConnectChecked
		{
			get { return chkStartOnConnect.Checked; }
			set { chkStartOnConnect.Checked = value; }
		}
		
		public bool SyncOnStartChecked
		{
			get { return chkSyncOnStart.Checked; }
			set { chkSyncOnStart.Checked = value; }
		}
		
		/// <summary>
		/// Reads and writes the chkShowSyncAlerts box, whose caption the constructor sets from
		/// Resources.HideSyncAlerts.
		/// </summary>
		public bool HideSyncAlerts
		{
			get { return chkShowSyncAlerts.Checked; }
			set { chkShowSyncAlerts.Checked = value; }
		}
		
		public bool ShowAdvancedSyncOptions
		{
			get { return chkShowAdvancedSyncOptions.Checked; }
			set { chkShowAdvancedSyncOptions.Checked = value; }
		}

		public bool ShowTopNewReleases
		{
			get { return chkShowTopNewReleases.Checked; }
			set { chkShowTopNewReleases.Checked = value; }
		}

	    /// <summary>
	    /// The tab and the focus are set before ShowModal, so the dialog opens on the requested
	    /// page with Save focused.
	    /// </summary>
	    public void Show(PreferencesPage preferencesPage)
	    {
	        SelectTab(preferencesPage);
	        saveButton.Focus();
	        ShowModal();
	    }

	    /// <summary>
	    /// Starts from the library tab so that a hidden subscriptions or UPnP page falls back to
	    /// it. An enum value not listed in the switch throws ArgumentOutOfRangeException.
	    /// </summary>
	    public void SelectTab(PreferencesPage preferencesPage)
	    {
            var tp = library;
	        switch (preferencesPage)
	        {
	            case PreferencesPage.Library:
	                tp = library;
	                break;
	            case PreferencesPage.Advanced:
	                tp = advanced;
	                break;
                case PreferencesPage.Subscriptions:
	                if (ShowingSubscriptions) tp = this.subscriptions;
	                break;
                case PreferencesPage.UpnpSharing:
                    if (ShowingUPnP)  tp = this.upnp;
                    break;
	            default:
	                throw new ArgumentOutOfRangeException("preferencesPage");
	        }
	        tabs.SelectTab(tp);
	    }

        /// <summary>
        /// Maps the selected tab back to a page. Anything not matched, including no selection,
        /// reports Library.
        /// </summary>
        public  PreferencesPage CurrentTab
	    {
	        get
	        {
                if (tabs.SelectedTab == this.subscriptions)
                    return PreferencesPage.Subscriptions;
                else if (tabs.SelectedTab == this.advanced)
                    return PreferencesPage.Advanced;
                else if (tabs.SelectedTab == this.upnp)
                    return PreferencesPage.UpnpSharing;
                else return PreferencesPage.Library;
	        }
	    }

	    /// <summary>
	    /// InitializeComponent must run first because every line after it touches the controls it
	    /// creates.
	    /// </summary>
	    public PreferencesView()
		{
			InitializeComponent();

            Title = ThemeManager.Instance.GetString("lanviRoCaption");
            chkStartOnConnect.Text = ThemeManager.Instance.GetString("StartOnConnect");
            chkSyncOnStart.Text = Resources.SyncOnStart;
            chkShowSyncAlerts.Text = Resources.HideSyncAlerts;
			
			// Limits the typed length of each path box to 240 characters.
			musicPathTextBox.MaxLength = 240;
			videosPathTextBox.MaxLength = 240;
			picturesPathTextBox.MaxLength = 240;
			AllowResize = false;
			CanMinimize = false;
			SaveState = true;
		    chkShowTopNewReleases.Visible = false;
            chkShowAdvancedSyncOptions.Visible = false;
            // A missing theme value (null) counts as true, so the subscriptions tab stays unless
            // the theme explicitly sets the value to false.
            this.ShowingSubscriptions = ThemeManager.Instance.GetBoolean("ShowPodcastFeature") ?? true;
            if (!this.ShowingSubscriptions)
                this.tabs.Controls.Remove(this.subscriptions);
            
            // The UPnP tab is always removed here, and only setting ShowingUPnP to true brings it
            // back.
            this.tabs.Controls.Remove(upnp);
        }
        public ISubscriptionPreferencesView SubscriptionPrefView
        {
            get { return subscriptionPreferencesPanel1; }
        }

        public UPnPPreferencesView UpnpPrefView
        {
            get { return uPnPPreferencesView1; }
        }
        private void saveButton_Click(object sender, EventArgs e)
		{
			Save(sender, e);
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			Cancel (sender, e);
		}

		/// <summary>
		/// Seeds the folder dialog with the current trimmed path. Only an OK result writes the
		/// chosen folder back, and that write raises TextChanged and so PicturesPathTextChanged.
		/// The video and music handlers below follow the same steps.
		/// </summary>
		private void browsePictureButton_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog.SelectedPath = PicturesPath;
			folderBrowserDialog.Description = Resources.SelectPicturesFolderCaption;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				picturesPathTextBox.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void browseVideoButton_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog.SelectedPath = VideosPath;
			folderBrowserDialog.Description = Resources.SelectVideosFolderCaption;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				videosPathTextBox.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void browseMusicButton_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog.SelectedPath = MusicPath;
			folderBrowserDialog.Description = Resources.SelectMusicFolderCaption;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				musicPathTextBox.Text = folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// Lookup happens first, so an unknown root folder throws before any label changes. For
		/// SyncedPodcasts, the text goes to the subscription panel's ErrorLabel and no click flag
		/// changes, since EnableLabelForRootFolder has no case for it.
		/// </summary>
		public void SetErrorMessage(string message, Model.Interfaces.RootFolder rootFolder)
		{
			Label infoLabel = GetLabelFromRootFolder(rootFolder);
			infoLabel.Font = errorFont;
			infoLabel.Text = message;
			infoLabel.ForeColor = disabledErrorColor;
			infoLabel.Cursor = Cursors.Default;
			EnableLabelForRootFolder(rootFolder, false);
		}

        /// <summary>
        /// Puts the label into link mode: underlined font, link color and hand cursor. It also
        /// re-enables click forwarding for music, pictures or videos.
        /// </summary>
        public void SetRestoreDefaultLink(Model.Interfaces.RootFolder rootFolder)
		{
			Label infoLabel = GetLabelFromRootFolder(rootFolder);
			infoLabel.Font = restoreDefaultFont;
			infoLabel.Text = Resources.RestoreDefault;
			infoLabel.Enabled = true;
			infoLabel.ForeColor = enabledLinkColor;
            infoLabel.Cursor = Cursors.Hand;
			EnableLabelForRootFolder(rootFolder, true);
		}
		
		private Label GetLabelFromRootFolder(Model.Interfaces.RootFolder rootFolder)
		{
			switch (rootFolder)
			{
                case Model.Interfaces.RootFolder.Music:
					return musicInfoLabel;
                case Model.Interfaces.RootFolder.Pictures:
					return picturesInfoLabel;
                case Model.Interfaces.RootFolder.Videos:
					return videosInfoLabel;
                case Model.Interfaces.RootFolder.SyncedPodcasts:
                    return this.subscriptionPreferencesPanel1.ErrorLabel;
				default:
					throw new ArgumentException("Invalid rootFolder");
			}
		}
		
		/// <summary>
		/// Only music, pictures and videos have flags. Any other root folder is ignored without
		/// error.
		/// </summary>
		private void EnableLabelForRootFolder(Model.Interfaces.RootFolder rootFolder, bool enabled)
		{
			switch (rootFolder)
			{
                case Model.Interfaces.RootFolder.Music:
					musicInfoLabelEnabled = enabled;
					break;
                case Model.Interfaces.RootFolder.Pictures:
					picturesInfoLabelEnabled = enabled;
					break;
                case Model.Interfaces.RootFolder.Videos:
					videosInfoLabelEnabled = enabled;
					break;
		    }
		}

		/// <summary>
		/// Raised with this form as sender rather than the text box, so handlers read the value
		/// through the path properties.
		/// </summary>
		private void picturesPathTextBox_TextChanged(object sender, System.EventArgs e)
		{
			PicturesPathTextChanged(this, EventArgs.Empty);
		}

		private void videosPathTextBox_TextChanged(object sender, System.EventArgs e)
		{
			VideosPathTextChanged(this, EventArgs.Empty);
		}

		private void musicPathTextBox_TextChanged(object sender, EventArgs ea)
		{
			MusicPathTextChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Both fonts come from the pictures label's font. For example, Bold|Underline gives a Bold
		/// error font and a Bold|Underline link font. Loaded is raised last, so handlers that call
		/// SetErrorMessage or SetRestoreDefaultLink find the fonts already created.
		/// </summary>
		private void PreferencesView_Load(object sender, System.EventArgs e)
		{
			Font labelFont = picturesInfoLabel.Font;
			FontStyle fontStyle = labelFont.Style;
			fontStyle = fontStyle & ~FontStyle.Underline;
			errorFont = new Font(labelFont, fontStyle);
			fontStyle = fontStyle | FontStyle.Underline;
			restoreDefaultFont = new Font(labelFont, fontStyle);
			Loaded(this, EventArgs.Empty);
		}

		/// <summary>
		/// A click reaches the controller only while the label is in link mode. The video and music
		/// handlers below apply the same check.
		/// </summary>
		private void picturesInfoLabel_Click(object sender, System.EventArgs e)
		{
			if (picturesInfoLabelEnabled)
			{
				PicturesInfoLabelClicked(this, EventArgs.Empty);
			}
		}

		private void videosInfoLabel_Click(object sender, System.EventArgs e)
		{
			if (videosInfoLabelEnabled)
			{
				VideosInfoLabelClicked(this, EventArgs.Empty);
			}
		}

		private void musicInfoLabel_Click(object sender, System.EventArgs e)
		{
			if (musicInfoLabelEnabled)
			{
				MusicInfoLabelClicked(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The path boxes have no border of their own, so the panel paints a 1-pixel frame around
		/// each box and fills its inside white. For a box at (100,50) sized 200x20, the frame is
		/// drawn at (94,46) sized 212x28, and the fill covers (95,47) to (306,74), just inside the
		/// frame lines.
		/// </summary>
		private void libPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Color borderColor = Color.FromArgb(171, 173, 179);
			TextBox[] pathTextBoxes = new TextBox[] {picturesPathTextBox, videosPathTextBox, musicPathTextBox};
			using (Pen pen = new Pen(borderColor, 1))
			{
				foreach (TextBox pathTextBox in pathTextBoxes)
				{
					// rectangle
	                e.Graphics.DrawRectangle(pen, pathTextBox.Location.X - 6, pathTextBox.Location.Y - 4,
						pathTextBox.Width + 12, pathTextBox.Height + 8);

					// fill rectangle
					e.Graphics.FillRectangle(Brushes.White, pathTextBox.Location.X - 5, pathTextBox.Location.Y - 3,
	                       pathTextBox.Width + 11, pathTextBox.Height + 7);
				}
			}
		}

		/// <summary>
		/// Closing is raised before the base handling, so subscribers run first.
		/// </summary>
		public override void OnClosing (CancelEventArgs e, bool dialogResult)
		{
			Closing(this, EventArgs.Empty);
			base.OnClosing (e, dialogResult);
		}

		/// <summary>
		/// Passes the original text box as sender, so the one PathKeyPressed handler can tell which
		/// of the three boxes got the key.
		/// </summary>
		private void picturesPathTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			PathKeyPressed(sender, e);
		}

		private void videosPathTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			PathKeyPressed(sender, e);
		}
		private void musicPathTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			PathKeyPressed(sender, e);
		}

        /// <summary>
        /// Shows the progress wheel while showing some message about how we are saving
        /// their preferences.
        /// </summary>
        public void ShowSavingProgress() 
        {
            // Disabling the form blocks input to every control while the save runs.
            this.Enabled = false;
            LanviRo.Desktop.Controls.ProgressWheel.ShowProgressWheel(progressWheel); 
        }
        public void HideSavingProgress()
        {
            this.Enabled = true;
            LanviRo.Desktop.Controls.ProgressWheel.HideProgressWheel(progressWheel);
        }

        /// <summary>
        /// Hides the progress wheel first, which re-enables the form before the blocking error box
        /// appears.
        /// </summary>
        public void ShowSavingError(string message) { 
            this.HideSavingProgress();
            MessageBox.Show("There was a problem saving your preferences: \n" + message, Resources.lanviRoCaption,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposing the container also disposes the components registered with it, such as the
			// tool tip.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesView));
            this.mainContainerPanel = new System.Windows.Forms.Panel();
            this.extendedTableLayoutPanel1 = new LanviRo.Desktop.Controls.ExtendedTableLayoutPanel();
            this.cancelButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.saveButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
            this.tabs = new System.Windows.Forms.TabControl();
            this.library = new System.Windows.Forms.TabPage();
            this.libPanel = new System.Windows.Forms.Panel();
            this.refreshWMPPlaylists = new System.Windows.Forms.CheckBox();
            this.scanWmp = new System.Windows.Forms.CheckBox();
            this.refreshITunesPlaylists = new System.Windows.Forms.CheckBox();
            this.scanITunes = new System.Windows.Forms.CheckBox();
            this.lblLibraryTitle = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.videosInfoLabel = new System.Windows.Forms.Label();
            this.picturesInfoLabel = new System.Windows.Forms.Label();
            this.musicInfoLabel = new System.Windows.Forms.Label();
            this.browseVideoButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.picturesPathTextBox = new System.Windows.Forms.TextBox();
            this.browsePictureButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.browseMusicButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.picturesPathLabel = new System.Windows.Forms.Label();
            this.videosPathLabel = new System.Windows.Forms.Label();
            this.musicPathLabel = new System.Windows.Forms.Label();
            this.videosPathTextBox = new System.Windows.Forms.TextBox();
            this.musicPathTextBox = new System.Windows.Forms.TextBox();
            this.advanced = new System.Windows.Forms.TabPage();
            this.advPanel = new System.Windows.Forms.Panel();
            this.chkShowAdvancedSyncOptions = new System.Windows.Forms.CheckBox();
            this.chkShowTopNewReleases = new System.Windows.Forms.CheckBox();
            this.chkSyncOnStart = new System.Windows.Forms.CheckBox();
            this.chkShowSyncAlerts = new System.Windows.Forms.CheckBox();
            this.chkStartOnConnect = new System.Windows.Forms.CheckBox();
            this.subscriptions = new System.Windows.Forms.TabPage();
            this.subscriptionPreferencesPanel1 = new LanviRo.Desktop.Views.SubscriptionPreferencesPanel();
            this.upnp = new System.Windows.Forms.TabPage();
            this.uPnPPreferencesView1 = new LanviRo.Desktop.Views.UPnPPreferencesView();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mainContainerPanel.SuspendLayout();
            this.extendedTableLayoutPanel1.SuspendLayout();
            this.tabs.SuspendLayout();
            this.library.SuspendLayout();
            this.libPanel.SuspendLayout();
            this.advanced.SuspendLayout();
            this.advPanel.SuspendLayout();
            this.subscriptions.SuspendLayout();
            this.upnp.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainContainerPanel
            // 
            this.mainContainerPanel.BackColor = System.Drawing.Color.Transparent;
            this.mainContainerPanel.Controls.Add(this.extendedTableLayoutPanel1);
            this.mainContainerPanel.Controls.Add(this.tabs);
            resources.ApplyResources(this.mainContainerPanel, "mainContainerPanel");
            this.mainContainerPanel.Name = "mainContainerPanel";
            // 
            // extendedTableLayoutPanel1
            // 
            resources.ApplyResources(this.extendedTableLayoutPanel1, "extendedTableLayoutPanel1");
            this.extendedTableLayoutPanel1.Controls.Add(this.cancelButton, 2, 0);
            this.extendedTableLayoutPanel1.Controls.Add(this.saveButton, 1, 0);
            this.extendedTableLayoutPanel1.Controls.Add(this.progressWheel, 0, 0);
            this.extendedTableLayoutPanel1.Name = "extendedTableLayoutPanel1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(206)))), ((int)(((byte)(208)))));
            this.cancelButton.BackColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.cancelButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.cancelButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.DialogButton;
            this.cancelButton.CornerRadius = 5F;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.DisabledImage = null;
            this.cancelButton.EmbossedText = true;
            this.cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.cancelButton.FlatAppearance.BorderSize = 0;
            this.cancelButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.cancelButton.Image = null;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.SquareLeft = false;
            this.cancelButton.SquareRight = false;
            this.cancelButton.ToggleState = LanviRo.Desktop.Controls.State.Un;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.BackColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(206)))), ((int)(((byte)(208)))));
            this.saveButton.BackColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.saveButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.saveButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.DialogButton;
            this.saveButton.CornerRadius = 5F;
            this.saveButton.DisabledImage = null;
            this.saveButton.EmbossedText = true;
            this.saveButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.saveButton.FlatAppearance.BorderSize = 0;
            this.saveButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.saveButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.saveButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.saveButton.Image = null;
            this.saveButton.Name = "saveButton";
            this.saveButton.SquareLeft = false;
            this.saveButton.SquareRight = false;
            this.saveButton.ToggleState = LanviRo.Desktop.Controls.State.Un;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // progressWheel
            // 
            resources.ApplyResources(this.progressWheel, "progressWheel");
            this.progressWheel.CustomColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(227)))), ((int)(((byte)(239)))));
            this.progressWheel.Name = "progressWheel";
            // 
            // tabs
            // 
            resources.ApplyResources(this.tabs, "tabs");
            this.tabs.Controls.Add(this.library);
            this.tabs.Controls.Add(this.advanced);
            this.tabs.Controls.Add(this.subscriptions);
            this.tabs.Controls.Add(this.upnp);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            // 
            // library
            // 
            this.library.Controls.Add(this.libPanel);
            resources.ApplyResources(this.library, "library");
            this.library.Name = "library";
            this.library.UseVisualStyleBackColor = true;
            // 
            // libPanel
            // 
            this.libPanel.Controls.Add(this.refreshWMPPlaylists);
            this.libPanel.Controls.Add(this.scanWmp);
            this.libPanel.Controls.Add(this.refreshITunesPlaylists);
            this.libPanel.Controls.Add(this.scanITunes);
            this.libPanel.Controls.Add(this.lblLibraryTitle);
            this.libPanel.Controls.Add(this.label1);
            this.libPanel.Controls.Add(this.videosInfoLabel);
            this.libPanel.Controls.Add(this.picturesInfoLabel);
            this.libPanel.Controls.Add(this.musicInfoLabel);
            this.libPanel.Controls.Add(this.browseVideoButton);
            this.libPanel.Controls.Add(this.picturesPathTextBox);
            this.libPanel.Controls.Add(this.browsePictureButton);
            this.libPanel.Controls.Add(this.browseMusicButton);
            this.libPanel.Controls.Add(this.picturesPathLabel);
            this.libPanel.Controls.Add(this.videosPathLabel);
            this.libPanel.Controls.Add(this.musicPathLabel);
            this.libPanel.Controls.Add(this.videosPathTextBox);
            this.libPanel.Controls.Add(this.musicPathTextBox);
            resources.ApplyResources(this.libPanel, "libPanel");
            this.libPanel.Name = "libPanel";
            this.libPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.libPanel_Paint);
            // 
            // refreshWMPPlaylists
            // 
            resources.ApplyResources(this.refreshWMPPlaylists, "refreshWMPPlaylists");
            this.refreshWMPPlaylists.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.refreshWMPPlaylists.Name = "refreshWMPPlaylists";
            this.refreshWMPPlaylists.UseVisualStyleBackColor = true;
            // 
            // scanWmp
            // 
            resources.ApplyResources(this.scanWmp, "scanWmp");
            this.scanWmp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.scanWmp.Name = "scanWmp";
            this.scanWmp.UseVisualStyleBackColor = true;
            // 
            // refreshITunesPlaylists
            // 
            resources.ApplyResources(this.refreshITunesPlaylists, "refreshITunesPlaylists");
            this.refreshITunesPlaylists.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.refreshITunesPlaylists.Name = "refreshITunesPlaylists";
            this.refreshITunesPlaylists.UseVisualStyleBackColor = true;
            // 
            // scanITunes
            // 
            resources.ApplyResources(this.scanITunes, "scanITunes");
            this.scanITunes.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.scanITunes.Name = "scanITunes";
            this.scanITunes.UseVisualStyleBackColor = true;
            // 
            // lblLibraryTitle
            // 
            this.lblLibraryTitle.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblLibraryTitle, "lblLibraryTitle");
            this.lblLibraryTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.lblLibraryTitle.Name = "lblLibraryTitle";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.label1.Name = "label1";
            // 
            // videosInfoLabel
            // 
            this.videosInfoLabel.BackColor = System.Drawing.Color.Transparent;
            this.videosInfoLabel.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.videosInfoLabel, "videosInfoLabel");
            this.videosInfoLabel.Name = "videosInfoLabel";
            this.videosInfoLabel.Click += new System.EventHandler(this.videosInfoLabel_Click);
            // 
            // picturesInfoLabel
            // 
            this.picturesInfoLabel.BackColor = System.Drawing.Color.Transparent;
            this.picturesInfoLabel.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.picturesInfoLabel, "picturesInfoLabel");
            this.picturesInfoLabel.Name = "picturesInfoLabel";
            this.picturesInfoLabel.Click += new System.EventHandler(this.picturesInfoLabel_Click);
            // 
            // musicInfoLabel
            // 
            this.musicInfoLabel.BackColor = System.Drawing.Color.Transparent;
            this.musicInfoLabel.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.musicInfoLabel, "musicInfoLabel");
            this.musicInfoLabel.Name = "musicInfoLabel";
            this.musicInfoLabel.Click += new System.EventHandler(this.musicInfoLabel_Click);
            // 
            // browseVideoButton
            // 
            this.browseVideoButton.BackColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(206)))), ((int)(((byte)(208)))));
            this.browseVideoButton.BackColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.browseVideoButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.browseVideoButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.DialogButton;
            this.browseVideoButton.CornerRadius = 3F;
            this.browseVideoButton.DisabledImage = null;
            this.browseVideoButton.EmbossedText = false;
            this.browseVideoButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.browseVideoButton.FlatAppearance.BorderSize = 0;
            this.browseVideoButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.browseVideoButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.browseVideoButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.OpenedFolder;
            resources.ApplyResources(this.browseVideoButton, "browseVideoButton");
            this.browseVideoButton.Name = "browseVideoButton";
            this.browseVideoButton.SquareLeft = false;
            this.browseVideoButton.SquareRight = false;
            this.browseVideoButton.ToggleState = LanviRo.Desktop.Controls.State.Un;
            this.toolTip.SetToolTip(this.browseVideoButton, resources.GetString("browseVideoButton.ToolTip"));
            this.browseVideoButton.Click += new System.EventHandler(this.browseVideoButton_Click);
            // 
            // picturesPathTextBox
            // 
            this.picturesPathTextBox.BackColor = System.Drawing.Color.White;
            this.picturesPathTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.picturesPathTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            resources.ApplyResources(this.picturesPathTextBox, "picturesPathTextBox");
            this.picturesPathTextBox.Name = "picturesPathTextBox";
            this.picturesPathTextBox.TextChanged += new System.EventHandler(this.picturesPathTextBox_TextChanged);
            this.picturesPathTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.picturesPathTextBox_KeyPress);
            // 
            // browsePictureButton
            // 
            this.browsePictureButton.BackColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(206)))), ((int)(((byte)(208)))));
            this.browsePictureButton.BackColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.browsePictureButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.browsePictureButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.DialogButton;
            this.browsePictureButton.CornerRadius = 3F;
            this.browsePictureButton.DisabledImage = null;
            this.browsePictureButton.EmbossedText = false;
            this.browsePictureButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.browsePictureButton.FlatAppearance.BorderSize = 0;
            this.browsePictureButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.browsePictureButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.browsePictureButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.OpenedFolder;
            resources.ApplyResources(this.browsePictureButton, "browsePictureButton");
            this.browsePictureButton.Name = "browsePictureButton";
            this.browsePictureButton.SquareLeft = false;
            this.browsePictureButton.SquareRight = false;
            this.browsePictureButton.ToggleState = LanviRo.Desktop.Controls.State.Un;
            this.toolTip.SetToolTip(this.browsePictureButton, resources.GetString("browsePictureButton.ToolTip"));
            this.browsePictureButton.Click += new System.EventHandler(this.browsePictureButton_Click);
            // 
            // browseMusicButton
            // 
            this.browseMusicButton.BackColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(206)))), ((int)(((byte)(208)))));
            this.browseMusicButton.BackColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.browseMusicButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.browseMusicButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.DialogButton;
            this.browseMusicButton.CornerRadius = 3F;
            this.browseMusicButton.DisabledImage = null;
            this.browseMusicButton.EmbossedText = false;
            this.browseMusicButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.browseMusicButton.FlatAppearance.BorderSize = 0;
            this.browseMusicButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.browseMusicButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.browseMusicButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.OpenedFolder;
            resources.ApplyResources(this.browseMusicButton, "browseMusicButton");
            this.browseMusicButton.Name = "browseMusicButton";
            this.browseMusicButton.SquareLeft = false;
            this.browseMusicButton.SquareRight = false;
            this.browseMusicButton.ToggleState = LanviRo.Desktop.Controls.State.Un;
            this.toolTip.SetToolTip(this.browseMusicButton, resources.GetString("browseMusicButton.ToolTip"));
            this.browseMusicButton.Click += new System.EventHandler(this.browseMusicButton_Click);
            // 
            // picturesPathLabel
            // 
            this.picturesPathLabel.BackColor = System.Drawing.Color.Transparent;
            this.picturesPathLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            resources.ApplyResources(this.picturesPathLabel, "picturesPathLabel");
            this.picturesPathLabel.Name = "picturesPathLabel";
            // 
            // videosPathLabel
            // 
            this.videosPathLabel.BackColor = System.Drawing.Color.Transparent;
            this.videosPathLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            resources.ApplyResources(this.videosPathLabel, "videosPathLabel");
            this.videosPathLabel.Name = "videosPathLabel";
            // 
            // musicPathLabel
            // 
            this.musicPathLabel.BackColor = System.Drawing.Color.Transparent;
            this.musicPathLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            resources.ApplyResources(this.musicPathLabel, "musicPathLabel");
            this.musicPathLabel.Name = "musicPathLabel";
            // 
            // videosPathTextBox
            // 
            this.videosPathTextBox.BackColor = System.Drawing.Color.White;
            this.videosPathTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.videosPathTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            resources.ApplyResources(this.videosPathTextBox, "videosPathTextBox");
            this.videosPathTextBox.Name = "videosPathTextBox";
            this.videosPathTextBox.TextChanged += new System.EventHandler(this.videosPathTextBox_TextChanged);
            this.videosPathTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.videosPathTextBox_KeyPress);
            // 
            // musicPathTextBox
            // 
            this.musicPathTextBox.BackColor = System.Drawing.Color.White;
            this.musicPathTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.musicPathTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            resources.ApplyResources(this.musicPathTextBox, "musicPathTextBox");
            this.musicPathTextBox.Name = "musicPathTextBox";
            this.musicPathTextBox.TextChanged += new System.EventHandler(this.musicPathTextBox_TextChanged);
            this.musicPathTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.musicPathTextBox_KeyPress);
            // 
            // advanced
            // 
            this.advanced.Controls.Add(this.advPanel);
            resources.ApplyResources(this.advanced, "advanced");
            this.advanced.Name = "advanced";
            this.advanced.UseVisualStyleBackColor = true;
            // 
            // advPanel
            // 
            this.advPanel.Controls.Add(this.chkShowAdvancedSyncOptions);
            this.advPanel.Controls.Add(this.chkShowTopNewReleases);
            this.advPanel.Controls.Add(this.chkSyncOnStart);
            this.advPanel.Controls.Add(this.chkShowSyncAlerts);
            this.advPanel.Controls.Add(this.chkStartOnConnect);
            resources.ApplyResources(this.advPanel, "advPanel");
            this.advPanel.Name = "advPanel";
            // 
            // chkShowAdvancedSyncOptions
            // 
            this.chkShowAdvancedSyncOptions.BackColor = System.Drawing.Color.Transparent;
            this.chkShowAdvancedSyncOptions.Checked = true;
            this.chkShowAdvancedSyncOptions.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkShowAdvancedSyncOptions, "chkShowAdvancedSyncOptions");
            this.chkShowAdvancedSyncOptions.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.chkShowAdvancedSyncOptions.Name = "chkShowAdvancedSyncOptions";
            this.chkShowAdvancedSyncOptions.UseVisualStyleBackColor = false;
            // 
            // chkShowTopNewReleases
            // 
            this.chkShowTopNewReleases.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.chkShowTopNewReleases, "chkShowTopNewReleases");
            this.chkShowTopNewReleases.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.chkShowTopNewReleases.Name = "chkShowTopNewReleases";
            this.chkShowTopNewReleases.UseVisualStyleBackColor = false;
            // 
            // chkSyncOnStart
            // 
            this.chkSyncOnStart.BackColor = System.Drawing.Color.Transparent;
            this.chkSyncOnStart.Checked = true;
            this.chkSyncOnStart.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkSyncOnStart, "chkSyncOnStart");
            this.chkSyncOnStart.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.chkSyncOnStart.Name = "chkSyncOnStart";
            this.chkSyncOnStart.UseVisualStyleBackColor = false;
            // 
            // chkShowSyncAlerts
            // 
            this.chkShowSyncAlerts.BackColor = System.Drawing.Color.Transparent;
            this.chkShowSyncAlerts.Checked = true;
            this.chkShowSyncAlerts.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkShowSyncAlerts, "chkShowSyncAlerts");
            this.chkShowSyncAlerts.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.chkShowSyncAlerts.Name = "chkShowSyncAlerts";
            this.chkShowSyncAlerts.UseVisualStyleBackColor = false;
            // 
            // chkStartOnConnect
            // 
            this.chkStartOnConnect.BackColor = System.Drawing.Color.Transparent;
            this.chkStartOnConnect.Checked = true;
            this.chkStartOnConnect.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkStartOnConnect, "chkStartOnConnect");
            this.chkStartOnConnect.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.chkStartOnConnect.Name = "chkStartOnConnect";
            this.chkStartOnConnect.UseVisualStyleBackColor = false;
            // 
            // subscriptions
            // 
            resources.ApplyResources(this.subscriptions, "subscriptions");
            this.subscriptions.Controls.Add(this.subscriptionPreferencesPanel1);
            this.subscriptions.Name = "subscriptions";
            this.subscriptions.UseVisualStyleBackColor = true;
            // 
            // subscriptionPreferencesPanel1
            // 
            this.subscriptionPreferencesPanel1.AutoDownloadEnabled = true;
            resources.ApplyResources(this.subscriptionPreferencesPanel1, "subscriptionPreferencesPanel1");
            this.subscriptionPreferencesPanel1.DownloadPath = "";
            this.subscriptionPreferencesPanel1.Name = "subscriptionPreferencesPanel1";
            // 
            // upnp
            // 
            this.upnp.Controls.Add(this.uPnPPreferencesView1);
            resources.ApplyResources(this.upnp, "upnp");
            this.upnp.Name = "upnp";
            this.upnp.UseVisualStyleBackColor = true;
            // 
            // uPnPPreferencesView1
            // 
            this.uPnPPreferencesView1.BackColor = System.Drawing.Color.Transparent;
            this.uPnPPreferencesView1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            resources.ApplyResources(this.uPnPPreferencesView1, "uPnPPreferencesView1");
            this.uPnPPreferencesView1.Name = "uPnPPreferencesView1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainContainerPanel);
            this.Name = "PreferencesView";
            this.Load += new System.EventHandler(this.PreferencesView_Load);
            this.mainContainerPanel.ResumeLayout(false);
            this.mainContainerPanel.PerformLayout();
            this.extendedTableLayoutPanel1.ResumeLayout(false);
            this.extendedTableLayoutPanel1.PerformLayout();
            this.tabs.ResumeLayout(false);
            this.library.ResumeLayout(false);
            this.libPanel.ResumeLayout(false);
            this.libPanel.PerformLayout();
            this.advanced.ResumeLayout(false);
            this.advPanel.ResumeLayout(false);
            this.subscriptions.ResumeLayout(false);
            this.upnp.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
