using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Views
{
    partial class PublishView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private ExtendedPanel metadataPanel;
        private ThumbnailViewer thumbnailViewer;
        private SplitContainer splitContainer;
        private ExtendedPanel bottomPanel;
        private ExtendedButton actionButton;
        private Infragistics.Win.Misc.UltraLabel lblSyncResult;
        private ExtendedPanel valuesPanel;
        private ExtendedPanel labelsPanel;
        private System.Windows.Forms.Label status;
        private ProgressView progressView;
        private ExtendedButton openPublishedMedia;
        private ToolTip toolTip;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(PublishView));
            var mediaThumbnailRenderer1 = new MediaThumbnailRenderer();
            var appearance1 = new Infragistics.Win.Appearance();
            splitContainer = new SplitContainer();
            thumbnailViewer = new ThumbnailViewer();
            metadataPanel = new ExtendedPanel();
            valuesPanel = new ExtendedPanel();
            labelsPanel = new ExtendedPanel();
            lblSyncResult = new Infragistics.Win.Misc.UltraLabel();
            bottomPanel = new ExtendedPanel();
            openPublishedMedia = new ExtendedButton();
            progressView = new ProgressView();
            actionButton = new ExtendedButton();
            status = new System.Windows.Forms.Label();
            toolTip = new ToolTip(components);
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            metadataPanel.SuspendLayout();
            bottomPanel.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.BackColor = SystemColors.ControlDark;
            resources.ApplyResources(splitContainer, "splitContainer");
            splitContainer.Name = "splitContainer";
            splitContainer.Panel1.Controls.Add(thumbnailViewer);
            splitContainer.Panel2.Controls.Add(metadataPanel);
            // 
            // thumbnailViewer
            // 
            thumbnailViewer.AllowDrop = true;
            resources.ApplyResources(thumbnailViewer, "thumbnailViewer");
            thumbnailViewer.FadeThumbnails = false;
            thumbnailViewer.HideProgressIcon = false;
            thumbnailViewer.ListViewItemDefaultHeightSpacing = 25;
            thumbnailViewer.ListViewItemDefaultWidthSpacing = 25;
            thumbnailViewer.LoadingWarningText = null;
            thumbnailViewer.Name = "thumbnailViewer";
            thumbnailViewer.NoMediaWarningText = null;
            mediaThumbnailRenderer1.EnableDownload = false;
            mediaThumbnailRenderer1.FadeThumbnail = false;
            mediaThumbnailRenderer1.HideProgressIcon = false;
            thumbnailViewer.ThumbnailRenderer = mediaThumbnailRenderer1;
            thumbnailViewer.ViewMode = ListViewMode.Thumbnail;
            thumbnailViewer.ListViewItemSelectionChanged += thumbnailViewer_ListViewItemSelectionChanged;
            thumbnailViewer.DragOverMedia += thumbnailViewer_DragOver;
            thumbnailViewer.DragEnterMedia += thumbnailViewer_DragEnter;
            thumbnailViewer.DragDropMedia += thumbnailViewer_DragDrop;
            thumbnailViewer.ItemDragMedia += thumbnailViewer_ItemDrag;
            thumbnailViewer.KeyDownMedia += thumbnailViewer_KeyDownMedia;
            // 
            // metadataPanel
            // 
            resources.ApplyResources(metadataPanel, "metadataPanel");
            metadataPanel.Controls.Add(valuesPanel);
            metadataPanel.Controls.Add(labelsPanel);
            metadataPanel.Name = "metadataPanel";
            // 
            // valuesPanel
            // 
            resources.ApplyResources(valuesPanel, "valuesPanel");
            valuesPanel.BackColor = SystemColors.Control;
            valuesPanel.Name = "valuesPanel";
            // 
            // labelsPanel
            // 
            labelsPanel.BackColor = SystemColors.Control;
            resources.ApplyResources(labelsPanel, "labelsPanel");
            labelsPanel.Name = "labelsPanel";
            // 
            // lblSyncResult
            // 
            appearance1.BackColor = Color.Transparent;
            appearance1.ForeColor = Color.Black;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            lblSyncResult.Appearance = appearance1;
            resources.ApplyResources(lblSyncResult, "lblSyncResult");
            lblSyncResult.Name = "lblSyncResult";
            lblSyncResult.UseAppStyling = false;
            lblSyncResult.WrapText = false;
            // 
            // bottomPanel
            // 
            bottomPanel.BackColor = Color.FromArgb(129, 133, 137);
            bottomPanel.Controls.Add(openPublishedMedia);
            bottomPanel.Controls.Add(progressView);
            bottomPanel.Controls.Add(actionButton);
            bottomPanel.Controls.Add(status);
            resources.ApplyResources(bottomPanel, "bottomPanel");
            bottomPanel.Name = "bottomPanel";
            bottomPanel.Paint += bottomPanel_Paint;
            // 
            // openPublishedMedia
            // 
            resources.ApplyResources(openPublishedMedia, "openPublishedMedia");
            openPublishedMedia.BackColor = Color.Transparent;
            openPublishedMedia.BackColorEnd = Color.FromArgb(206, 206, 208);
            openPublishedMedia.BackColorStart = Color.FromArgb(236, 237, 239);
            openPublishedMedia.BorderColor = Color.FromArgb(152, 156, 162);
            openPublishedMedia.ButtonType = ButtonType.Normal;
            openPublishedMedia.CornerRadius = 3f;
            openPublishedMedia.DisabledImage = null;
            openPublishedMedia.EmbossedText = false;
            openPublishedMedia.FlatAppearance.BorderColor = Color.FromArgb(1, 236, 237, 239);
            openPublishedMedia.FlatAppearance.BorderSize = 0;
            openPublishedMedia.FlatAppearance.MouseDownBackColor = Color.Transparent;
            openPublishedMedia.FlatAppearance.MouseOverBackColor = Color.Transparent;
            openPublishedMedia.Image = null;
            openPublishedMedia.Name = "openPublishedMedia";
            openPublishedMedia.SquareLeft = false;
            openPublishedMedia.SquareRight = false;
            openPublishedMedia.ToggleState = State.Normal;
            toolTip.SetToolTip(openPublishedMedia, resources.GetString("openPublishedMedia.ToolTip"));
            openPublishedMedia.UseVisualStyleBackColor = false;
            openPublishedMedia.Click += openPublishedMedia_Click;
            // 
            // progressView
            // 
            resources.ApplyResources(progressView, "progressView");
            progressView.BackColor = Color.Transparent;
            progressView.Completed = true;
            progressView.IsBold = false;
            progressView.Maximum = 100;
            progressView.Minimum = 0;
            progressView.Name = "progressView";
            progressView.ProgressCompletedMessage = null;
            // 
            // actionButton
            // 
            resources.ApplyResources(actionButton, "actionButton");
            actionButton.BackColor = Color.Transparent;
            actionButton.BackColorEnd = Color.FromArgb(184, 184, 184);
            actionButton.BackColorStart = Color.FromArgb(254, 254, 254);
            actionButton.BorderColor = Color.FromArgb(106, 106, 106);
            actionButton.ButtonType = ButtonType.Large;
            actionButton.CornerRadius = 3f;
            actionButton.DisabledImage = null;
            actionButton.EmbossedText = false;
            actionButton.FlatAppearance.BorderColor = Color.FromArgb(1, 254, 254, 254);
            actionButton.FlatAppearance.BorderSize = 0;
            actionButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            actionButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            actionButton.ForeColor = Color.Black;
            actionButton.Image = Resources.publish;
            actionButton.Name = "actionButton";
            actionButton.SquareLeft = false;
            actionButton.SquareRight = false;
            actionButton.TabStop = false;
            actionButton.ToggleState = State.Normal;
            toolTip.SetToolTip(actionButton, resources.GetString("actionButton.ToolTip"));
            actionButton.UseVisualStyleBackColor = false;
            actionButton.Click += actionButton_Click;
            // 
            // status
            // 
            status.BackColor = Color.Transparent;
            resources.ApplyResources(status, "status");
            status.ForeColor = Color.Black;
            status.Name = "status";
            // 
            // PublishView
            // 
            AllowResize = true;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CanMinimize = true;
            Controls.Add(splitContainer);
            Controls.Add(bottomPanel);
            MinimumSize = new Size(353, 300);
            Name = "PublishView";
            ShowInTaskbar = true;
            Load += PublishView_Load;
            Layout += PublishView_Layout;
            Resize += PublishView_Resize;
            KeyDown += PublishView_KeyDown;
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            splitContainer.ResumeLayout(false);
            metadataPanel.ResumeLayout(false);
            bottomPanel.ResumeLayout(false);
            bottomPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
