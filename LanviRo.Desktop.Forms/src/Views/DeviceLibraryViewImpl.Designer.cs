namespace LanviRo.Desktop.Views {
    
    
    public sealed partial class DeviceLibraryViewImpl : System.Windows.Forms.UserControl {
        
        private System.ComponentModel.IContainer components;
        
        internal LanviRo.Desktop.Controls.ExtendedPanel thumbnailPane;
        
        internal LanviRo.Desktop.Controls.ExtendedPanel headerPane;
        
        internal LanviRo.Desktop.Controls.ExtendedButton sendButton;
        
        internal LanviRo.Desktop.Controls.ExtendedButton viewButton;
        
        internal LanviRo.Desktop.Controls.ExtendedButton thumbnailViewModeButton;
        
        internal LanviRo.Desktop.Controls.ExtendedButton deleteButton;
        
        internal LanviRo.Desktop.Controls.ExtendedPanel thumbnailResizerPane;
        
        internal Infragistics.Win.UltraWinEditors.UltraTrackBar trackBarPane;
        
        internal LanviRo.Desktop.Controls.ExtendedPanel bottomPane;
        
        internal System.Windows.Forms.Label folderNameLabel;
        
        internal System.Windows.Forms.Label itemsCountLabel;
        
        internal LanviRo.Desktop.Controls.ExtendedPanel thumbTrackbarPane;
        
        internal LanviRo.Desktop.Controls.ExtendedButton listViewModeButton;
        
        internal System.Windows.Forms.Label viewModeLabel;
        
        internal System.Windows.Forms.Label thumbnailSizeLabel;
        
        internal LanviRo.Desktop.Controls.ExtendedFlowLayoutPanel flowLayoutLeftPanel;
        
        internal LanviRo.Desktop.Controls.ExtendedPanel leftPanel;
        
        internal LanviRo.Desktop.Controls.ExtendedFlowLayoutPanel flowLayoutRightPanel;
        
        internal LanviRo.Desktop.Controls.ExtendedButton maximumResize;
        
        internal LanviRo.Desktop.Controls.ExtendedButton minimumResize;
        
        internal LanviRo.Desktop.Controls.ExtendedButton youTubeButton;
        
        internal LanviRo.Desktop.Controls.ExtendedButton flickrButton;
        
        internal System.Windows.Forms.ToolTip toolTip;
        
        internal LanviRo.Desktop.Controls.ExtendedDividerPanel extendedDividerPanel;
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanviRo.Desktop.Views.DeviceLibraryViewImpl));
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.trackBarPane = new Infragistics.Win.UltraWinEditors.UltraTrackBar();
            this.minimumResize = new LanviRo.Desktop.Controls.ExtendedButton();
            this.maximumResize = new LanviRo.Desktop.Controls.ExtendedButton();
            this.sendButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.youTubeButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.flickrButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.deleteButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.thumbnailViewModeButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.listViewModeButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.thumbnailPane = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.bottomPane = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.thumbnailResizerPane = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.thumbnailSizeLabel = new System.Windows.Forms.Label();
            this.thumbTrackbarPane = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.flowLayoutRightPanel = new LanviRo.Desktop.Controls.ExtendedFlowLayoutPanel();
            this.extendedDividerPanel = new LanviRo.Desktop.Controls.ExtendedDividerPanel();
            this.viewButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.flowLayoutLeftPanel = new LanviRo.Desktop.Controls.ExtendedFlowLayoutPanel();
            this.leftPanel = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.viewModeLabel = new System.Windows.Forms.Label();
            this.headerPane = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.itemsCountLabel = new System.Windows.Forms.Label();
            this.folderNameLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPane)).BeginInit();
            this.bottomPane.SuspendLayout();
            this.thumbnailResizerPane.SuspendLayout();
            this.thumbTrackbarPane.SuspendLayout();
            this.flowLayoutRightPanel.SuspendLayout();
            this.flowLayoutLeftPanel.SuspendLayout();
            this.leftPanel.SuspendLayout();
            this.headerPane.SuspendLayout();
            this.SuspendLayout();
            // 
            // trackBarPane
            // 
            resources.ApplyResources(this.trackBarPane, "trackBarPane");
            this.trackBarPane.ButtonSettings.ShowIncrementButtons = Infragistics.Win.DefaultableBoolean.False;
            this.trackBarPane.ButtonSettings.ShowMinMaxButtons = Infragistics.Win.DefaultableBoolean.False;
            this.trackBarPane.LargeChange = 1;
            this.trackBarPane.MaxValue = 100;
            appearance3.BackColor = global::System.Drawing.Color.LimeGreen;
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            resources.ApplyResources(appearance3, "appearance3");
            appearance3.ForceApplyResources = "FontData|";
            this.trackBarPane.MidpointSettings.Appearance = appearance3;
            this.trackBarPane.MidpointSettings.Thickness = 5;
            this.trackBarPane.Name = "trackBarPane";
            this.trackBarPane.Padding = new System.Drawing.Size(0, 0);
            appearance4.BackColor = global::System.Drawing.Color.Transparent;
            appearance4.Image = global::LanviRo.Desktop.Forms.Properties.Resources.SpeakerThumb;
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            this.trackBarPane.ThumbAppearance = appearance4;
            appearance5.BackColor2 = global::System.Drawing.Color.FromArgb(255, 255, 128);
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            resources.ApplyResources(appearance5, "appearance5");
            appearance5.ForceApplyResources = "FontData|";
            this.trackBarPane.TickmarkSettingsMajor.Appearance = appearance5;
            this.trackBarPane.TickmarkSettingsMajor.Visible = Infragistics.Win.DefaultableBoolean.False;
            appearance6.BackColor = global::System.Drawing.Color.Lime;
            appearance6.BorderColor = global::System.Drawing.Color.Blue;
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            resources.ApplyResources(appearance6, "appearance6");
            appearance6.ForceApplyResources = "FontData|";
            this.trackBarPane.TickmarkSettingsMinor.Appearance = appearance6;
            this.trackBarPane.TickmarkSettingsMinor.Visible = Infragistics.Win.DefaultableBoolean.False;
            this.toolTip.SetToolTip(this.trackBarPane, resources.GetString("trackBarPane.ToolTip"));
            appearance7.BackColor = global::System.Drawing.Color.Transparent;
            appearance7.BorderColor = global::System.Drawing.Color.Blue;
            resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
            resources.ApplyResources(appearance7, "appearance7");
            appearance7.ForceApplyResources = "FontData|";
            this.trackBarPane.TrackAppearance = appearance7;
            this.trackBarPane.TrackThickness = 15;
            this.trackBarPane.UseAppStyling = false;
            this.trackBarPane.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.trackBarPane.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.trackBarPane.Value = 50;
            this.trackBarPane.ValueObject = 50;
            // 
            // minimumResize
            // 
            this.minimumResize.BackColor = global::System.Drawing.Color.Transparent;
            this.minimumResize.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(126)))), ((int)(((byte)(130)))));
            this.minimumResize.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(126)))), ((int)(((byte)(130)))));
            this.minimumResize.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.minimumResize.ButtonType = LanviRo.Desktop.Controls.ButtonType.SpecialMenu;
            this.minimumResize.CornerRadius = 0F;
            this.minimumResize.DisabledImage = null;
            this.minimumResize.EmbossedText = false;
            this.minimumResize.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(120)))), ((int)(((byte)(126)))), ((int)(((byte)(130)))));
            this.minimumResize.FlatAppearance.BorderSize = 0;
            this.minimumResize.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.minimumResize.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.minimumResize, "minimumResize");
            this.minimumResize.ForeColor = global::System.Drawing.Color.White;
            this.minimumResize.Image = ((global::System.Drawing.Image)(global::LanviRo.Desktop.Forms.Properties.Resources.resizerLeft));
            this.minimumResize.Name = "minimumResize";
            this.minimumResize.SquareLeft = false;
            this.minimumResize.SquareRight = false;
            this.minimumResize.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.toolTip.SetToolTip(this.minimumResize, resources.GetString("minimumResize.ToolTip"));
            this.minimumResize.UseVisualStyleBackColor = false;
            // 
            // maximumResize
            // 
            this.maximumResize.BackColor = global::System.Drawing.Color.Transparent;
            this.maximumResize.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(126)))), ((int)(((byte)(130)))));
            this.maximumResize.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(126)))), ((int)(((byte)(130)))));
            this.maximumResize.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.maximumResize.ButtonType = LanviRo.Desktop.Controls.ButtonType.SpecialMenu;
            this.maximumResize.CornerRadius = 0F;
            this.maximumResize.DisabledImage = null;
            this.maximumResize.EmbossedText = false;
            this.maximumResize.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(120)))), ((int)(((byte)(126)))), ((int)(((byte)(130)))));
            this.maximumResize.FlatAppearance.BorderSize = 0;
            this.maximumResize.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.maximumResize.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.maximumResize, "maximumResize");
            this.maximumResize.ForeColor = global::System.Drawing.Color.White;
            this.maximumResize.Image = ((global::System.Drawing.Image)(global::LanviRo.Desktop.Forms.Properties.Resources.resizerRight));
            this.maximumResize.Name = "maximumResize";
            this.maximumResize.SquareLeft = false;
            this.maximumResize.SquareRight = false;
            this.maximumResize.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.toolTip.SetToolTip(this.maximumResize, resources.GetString("maximumResize.ToolTip"));
            this.maximumResize.UseVisualStyleBackColor = false;
            // 
            // sendButton
            // 
            this.sendButton.BackColor = global::System.Drawing.Color.Transparent;
            this.sendButton.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(184)))), ((int)(((byte)(184)))));
            this.sendButton.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(254)))), ((int)(((byte)(254)))));
            this.sendButton.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(106)))), ((int)(((byte)(106)))));
            this.sendButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Normal;
            this.sendButton.CornerRadius = 3F;
            this.sendButton.DisabledImage = null;
            this.sendButton.EmbossedText = false;
            this.sendButton.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(180)))), ((int)(((byte)(186)))), ((int)(((byte)(189)))));
            this.sendButton.FlatAppearance.BorderSize = 0;
            this.sendButton.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.sendButton.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.sendButton, "sendButton");
            this.sendButton.ForeColor = global::System.Drawing.Color.Black;
            this.sendButton.Image = ((global::System.Drawing.Image)(global::LanviRo.Desktop.Forms.Properties.Resources.lanviRo4SendButton));
            this.sendButton.Name = "sendButton";
            this.sendButton.SquareLeft = false;
            this.sendButton.SquareRight = false;
            this.sendButton.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.toolTip.SetToolTip(this.sendButton, resources.GetString("sendButton.ToolTip"));
            this.sendButton.UseVisualStyleBackColor = false;
            // 
            // youTubeButton
            // 
            this.youTubeButton.BackColor = global::System.Drawing.Color.Transparent;
            this.youTubeButton.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(184)))), ((int)(((byte)(184)))));
            this.youTubeButton.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(254)))), ((int)(((byte)(254)))));
            this.youTubeButton.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(106)))), ((int)(((byte)(106)))));
            this.youTubeButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Normal;
            this.youTubeButton.CornerRadius = 3F;
            this.youTubeButton.DisabledImage = null;
            this.youTubeButton.EmbossedText = false;
            this.youTubeButton.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(180)))), ((int)(((byte)(186)))), ((int)(((byte)(189)))));
            this.youTubeButton.FlatAppearance.BorderSize = 0;
            this.youTubeButton.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.youTubeButton.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.youTubeButton, "youTubeButton");
            this.youTubeButton.ForeColor = global::System.Drawing.Color.Black;
            this.youTubeButton.Image = null;
            this.youTubeButton.Name = "youTubeButton";
            this.youTubeButton.SquareLeft = false;
            this.youTubeButton.SquareRight = false;
            this.youTubeButton.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.toolTip.SetToolTip(this.youTubeButton, resources.GetString("youTubeButton.ToolTip"));
            this.youTubeButton.UseVisualStyleBackColor = false;
            // 
            // flickrButton
            // 
            this.flickrButton.BackColor = global::System.Drawing.Color.Transparent;
            this.flickrButton.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(184)))), ((int)(((byte)(184)))));
            this.flickrButton.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(254)))), ((int)(((byte)(254)))));
            this.flickrButton.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(106)))), ((int)(((byte)(106)))));
            this.flickrButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Normal;
            this.flickrButton.CornerRadius = 3F;
            this.flickrButton.DisabledImage = null;
            this.flickrButton.EmbossedText = false;
            this.flickrButton.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(180)))), ((int)(((byte)(186)))), ((int)(((byte)(189)))));
            this.flickrButton.FlatAppearance.BorderSize = 0;
            this.flickrButton.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.flickrButton.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.flickrButton, "flickrButton");
            this.flickrButton.ForeColor = global::System.Drawing.Color.Black;
            this.flickrButton.Image = null;
            this.flickrButton.Name = "flickrButton";
            this.flickrButton.SquareLeft = false;
            this.flickrButton.SquareRight = false;
            this.flickrButton.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.toolTip.SetToolTip(this.flickrButton, resources.GetString("flickrButton.ToolTip"));
            this.flickrButton.UseVisualStyleBackColor = false;
            // 
            // deleteButton
            // 
            this.deleteButton.BackColor = global::System.Drawing.Color.Transparent;
            this.deleteButton.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(184)))), ((int)(((byte)(184)))));
            this.deleteButton.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(254)))), ((int)(((byte)(254)))));
            this.deleteButton.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(106)))), ((int)(((byte)(106)))));
            this.deleteButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Normal;
            this.deleteButton.CornerRadius = 3F;
            this.deleteButton.DisabledImage = null;
            this.deleteButton.EmbossedText = false;
            this.deleteButton.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(180)))), ((int)(((byte)(186)))), ((int)(((byte)(189)))));
            this.deleteButton.FlatAppearance.BorderSize = 0;
            this.deleteButton.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.deleteButton.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.ForeColor = global::System.Drawing.Color.Black;
            this.deleteButton.Image = ((global::System.Drawing.Image)(global::LanviRo.Desktop.Forms.Properties.Resources.trash_20x20));
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.SquareLeft = false;
            this.deleteButton.SquareRight = false;
            this.deleteButton.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.toolTip.SetToolTip(this.deleteButton, resources.GetString("deleteButton.ToolTip"));
            this.deleteButton.UseVisualStyleBackColor = false;
            // 
            // thumbnailViewModeButton
            // 
            this.thumbnailViewModeButton.BackColor = global::System.Drawing.Color.Transparent;
            this.thumbnailViewModeButton.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(184)))), ((int)(((byte)(184)))));
            this.thumbnailViewModeButton.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(254)))), ((int)(((byte)(254)))));
            this.thumbnailViewModeButton.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(106)))), ((int)(((byte)(106)))));
            this.thumbnailViewModeButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.OnOff;
            this.thumbnailViewModeButton.CornerRadius = 3F;
            this.thumbnailViewModeButton.DisabledImage = null;
            this.thumbnailViewModeButton.EmbossedText = false;
            this.thumbnailViewModeButton.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(180)))), ((int)(((byte)(186)))), ((int)(((byte)(189)))));
            this.thumbnailViewModeButton.FlatAppearance.BorderSize = 0;
            this.thumbnailViewModeButton.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.thumbnailViewModeButton.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.thumbnailViewModeButton, "thumbnailViewModeButton");
            this.thumbnailViewModeButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.thumbnail;
            this.thumbnailViewModeButton.Name = "thumbnailViewModeButton";
            this.thumbnailViewModeButton.SquareLeft = false;
            this.thumbnailViewModeButton.SquareRight = true;
            this.thumbnailViewModeButton.ToggleState = LanviRo.Desktop.Controls.State.On;
            this.toolTip.SetToolTip(this.thumbnailViewModeButton, resources.GetString("thumbnailViewModeButton.ToolTip"));
            this.thumbnailViewModeButton.UseVisualStyleBackColor = false;
            // 
            // listViewModeButton
            // 
            this.listViewModeButton.BackColor = global::System.Drawing.Color.Transparent;
            this.listViewModeButton.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(184)))), ((int)(((byte)(184)))));
            this.listViewModeButton.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(254)))), ((int)(((byte)(254)))));
            this.listViewModeButton.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(106)))), ((int)(((byte)(106)))));
            this.listViewModeButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.OnOff;
            this.listViewModeButton.CornerRadius = 3F;
            this.listViewModeButton.DisabledImage = null;
            this.listViewModeButton.EmbossedText = false;
            this.listViewModeButton.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(180)))), ((int)(((byte)(186)))), ((int)(((byte)(189)))));
            this.listViewModeButton.FlatAppearance.BorderSize = 0;
            this.listViewModeButton.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.listViewModeButton.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.listViewModeButton, "listViewModeButton");
            this.listViewModeButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.List;
            this.listViewModeButton.Name = "listViewModeButton";
            this.listViewModeButton.SquareLeft = true;
            this.listViewModeButton.SquareRight = false;
            this.listViewModeButton.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.toolTip.SetToolTip(this.listViewModeButton, resources.GetString("listViewModeButton.ToolTip"));
            this.listViewModeButton.UseVisualStyleBackColor = false;
            // 
            // thumbnailPane
            // 
            this.thumbnailPane.AllowDrop = true;
            this.thumbnailPane.BackColor = global::System.Drawing.Color.White;
            resources.ApplyResources(this.thumbnailPane, "thumbnailPane");
            this.thumbnailPane.Name = "thumbnailPane";
            // 
            // bottomPane
            // 
            this.bottomPane.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(126)))), ((int)(((byte)(130)))));
            this.bottomPane.Controls.Add(this.thumbnailResizerPane);
            this.bottomPane.Controls.Add(this.flowLayoutRightPanel);
            this.bottomPane.Controls.Add(this.flowLayoutLeftPanel);
            resources.ApplyResources(this.bottomPane, "bottomPane");
            this.bottomPane.Name = "bottomPane";
            // 
            // thumbnailResizerPane
            // 
            resources.ApplyResources(this.thumbnailResizerPane, "thumbnailResizerPane");
            this.thumbnailResizerPane.BackColor = global::System.Drawing.Color.Transparent;
            this.thumbnailResizerPane.Controls.Add(this.thumbnailSizeLabel);
            this.thumbnailResizerPane.Controls.Add(this.thumbTrackbarPane);
            this.thumbnailResizerPane.Controls.Add(this.minimumResize);
            this.thumbnailResizerPane.Controls.Add(this.maximumResize);
            this.thumbnailResizerPane.Name = "thumbnailResizerPane";
            // 
            // thumbnailSizeLabel
            // 
            resources.ApplyResources(this.thumbnailSizeLabel, "thumbnailSizeLabel");
            this.thumbnailSizeLabel.ForeColor = System.Drawing.Color.Black;
            this.thumbnailSizeLabel.Name = "thumbnailSizeLabel";
            // 
            // thumbTrackbarPane
            // 
            this.thumbTrackbarPane.BackColor = System.Drawing.Color.Transparent;
            this.thumbTrackbarPane.Controls.Add(this.trackBarPane);
            resources.ApplyResources(this.thumbTrackbarPane, "thumbTrackbarPane");
            this.thumbTrackbarPane.Name = "thumbTrackbarPane";
            // 
            // flowLayoutRightPanel
            // 
            this.flowLayoutRightPanel.BackColor = global::System.Drawing.Color.Transparent;
            this.flowLayoutRightPanel.Controls.Add(this.sendButton);
            this.flowLayoutRightPanel.Controls.Add(this.youTubeButton);
            this.flowLayoutRightPanel.Controls.Add(this.flickrButton);
            this.flowLayoutRightPanel.Controls.Add(this.extendedDividerPanel);
            this.flowLayoutRightPanel.Controls.Add(this.viewButton);
            resources.ApplyResources(this.flowLayoutRightPanel, "flowLayoutRightPanel");
            this.flowLayoutRightPanel.MinimumSize = new System.Drawing.Size(0, 76);
            this.flowLayoutRightPanel.Name = "flowLayoutRightPanel";
            // 
            // extendedDividerPanel
            // 
            this.extendedDividerPanel.Angle = 90F;
            this.extendedDividerPanel.Line1Color = global::System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(170)))), ((int)(((byte)(170)))));
            this.extendedDividerPanel.Line2Color = global::System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(170)))), ((int)(((byte)(170)))));
            resources.ApplyResources(this.extendedDividerPanel, "extendedDividerPanel");
            this.extendedDividerPanel.Name = "extendedDividerPanel";
            // 
            // viewButton
            // 
            this.viewButton.BackColor = global::System.Drawing.Color.Transparent;
            this.viewButton.BackColorEnd = global::System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(184)))), ((int)(((byte)(184)))));
            this.viewButton.BackColorStart = global::System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(254)))), ((int)(((byte)(254)))));
            this.viewButton.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(106)))), ((int)(((byte)(106)))));
            this.viewButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Normal;
            this.viewButton.CornerRadius = 3F;
            this.viewButton.DisabledImage = null;
            this.viewButton.EmbossedText = false;
            this.viewButton.FlatAppearance.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(180)))), ((int)(((byte)(186)))), ((int)(((byte)(189)))));
            this.viewButton.FlatAppearance.BorderSize = 0;
            this.viewButton.FlatAppearance.MouseDownBackColor = global::System.Drawing.Color.Transparent;
            this.viewButton.FlatAppearance.MouseOverBackColor = global::System.Drawing.Color.Transparent;
            resources.ApplyResources(this.viewButton, "viewButton");
            this.viewButton.ForeColor = global::System.Drawing.Color.Black;
            this.viewButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.view;
            this.viewButton.Name = "viewButton";
            this.viewButton.SquareLeft = false;
            this.viewButton.SquareRight = false;
            this.viewButton.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.viewButton.UseVisualStyleBackColor = false;
            // 
            // flowLayoutLeftPanel
            // 
            this.flowLayoutLeftPanel.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(126)))), ((int)(((byte)(130)))));
            this.flowLayoutLeftPanel.Controls.Add(this.deleteButton);
            this.flowLayoutLeftPanel.Controls.Add(this.leftPanel);
            resources.ApplyResources(this.flowLayoutLeftPanel, "flowLayoutLeftPanel");
            this.flowLayoutLeftPanel.Name = "flowLayoutLeftPanel";
            // 
            // leftPanel
            // 
            resources.ApplyResources(this.leftPanel, "leftPanel");
            this.leftPanel.BackColor = global::System.Drawing.Color.Transparent;
            this.leftPanel.Controls.Add(this.thumbnailViewModeButton);
            this.leftPanel.Controls.Add(this.listViewModeButton);
            this.leftPanel.Controls.Add(this.viewModeLabel);
            this.leftPanel.Name = "leftPanel";
            // 
            // viewModeLabel
            // 
            resources.ApplyResources(this.viewModeLabel, "viewModeLabel");
            this.viewModeLabel.BackColor = global::System.Drawing.Color.Transparent;
            this.viewModeLabel.ForeColor = global::System.Drawing.Color.Black;
            this.viewModeLabel.Name = "viewModeLabel";
            // 
            // headerPane
            // 
            this.headerPane.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(174)))), ((int)(((byte)(174)))));
            this.headerPane.Controls.Add(this.itemsCountLabel);
            this.headerPane.Controls.Add(this.folderNameLabel);
            resources.ApplyResources(this.headerPane, "headerPane");
            this.headerPane.Name = "headerPane";
            // 
            // itemsCountLabel
            // 
            resources.ApplyResources(this.itemsCountLabel, "itemsCountLabel");
            this.itemsCountLabel.BackColor = global::System.Drawing.Color.Transparent;
            this.itemsCountLabel.ForeColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(79)))), ((int)(((byte)(79)))));
            this.itemsCountLabel.Name = "itemsCountLabel";
            // 
            // folderNameLabel
            // 
            resources.ApplyResources(this.folderNameLabel, "folderNameLabel");
            this.folderNameLabel.BackColor = global::System.Drawing.Color.Transparent;
            this.folderNameLabel.ForeColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(79)))), ((int)(((byte)(79)))));
            this.folderNameLabel.Name = "folderNameLabel";
            // 
            // DeviceLibraryViewImpl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.thumbnailPane);
            this.Controls.Add(this.bottomPane);
            this.Controls.Add(this.headerPane);
            this.DoubleBuffered = true;
            this.Name = "DeviceLibraryViewImpl";
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPane)).EndInit();
            this.bottomPane.ResumeLayout(false);
            this.thumbnailResizerPane.ResumeLayout(false);
            this.thumbnailResizerPane.PerformLayout();
            this.thumbTrackbarPane.ResumeLayout(false);
            this.flowLayoutRightPanel.ResumeLayout(false);
            this.flowLayoutLeftPanel.ResumeLayout(false);
            this.leftPanel.ResumeLayout(false);
            this.leftPanel.PerformLayout();
            this.headerPane.ResumeLayout(false);
            this.headerPane.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
