/*
 * A WinForms user control for subscription preferences: a download folder text box with a browse
 * button, a clickable error label, an auto-download check box, and a list of podcast rows. It
 * reports user actions to listeners through its public events and exposes its state through
 * properties. ShowSubscriptions rebuilds the list by calling AddRow for each podcast, and AddRow
 * can be called from any thread. GetChangedSubscriptions later reads the same rows back. The
 * constructor runs InitializeComponent before anything else touches the child controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Desktop.Views
{
    public class SubscriptionPreferencesPanel : UserControl, ISubscriptionPreferencesView
    {
        private System.ComponentModel.IContainer components;
        private Label lblError;
        private ExtendedButton btnBrowseDownloadPath;
        private Label lblLibraryTitle;
        private CheckBox checkBox1;
        private ExtendedPanel pnlDownloadFolder;
        private ExtendedPanel pnlSubscriptions;
        private TextBox txtDownloadPath;
        private ExtendedTableLayoutPanel extendedTableLayoutPanel1;
        private RoundedBorderPanel pnlSubscriptionList;
        private ExtendedPanel pnlListScrollPanel;
        private ExtendedFlowLayoutPanel pnlList;
        private FolderBrowserDialog folderBrowserDialog;
        private ExtendedPanel spaceSlider;
        private CheckBox checkBox2;
        private ProgressWheel progressWheel;

        public SubscriptionPreferencesPanel()
        {
            InitializeComponent();

            // Limits only what the user can type; text assigned through DownloadPath is not cut to
            // this length. It must follow InitializeComponent, because the text box does not exist
            // before that.
            txtDownloadPath.MaxLength = 212;
        }

        #region ISubscriptionPreferencesView implementation

        public void SetErrorMessage(string message)
        {
            lblError.Text = message;
        }

        public void ShowSpaceLimit(bool enableSpaceLimit, long spaceLimit, long usedSpace, long freeSpace, string errorMessage)
        {
        }

        public void ShowSubscriptions(IList<Solbenex.Repository.IPodcast> subscriptions)
        {
            // Clearing first means a second call replaces the rows instead of appending. An empty
            // list leaves the progress wheel showing, since only AddRow hides it.
            pnlList.Controls.Clear();

            foreach (IPodcast podcast in subscriptions)
            {
                AddRow(podcast);
            }
        }
        /// <summary>
        /// Lets AddRow pass itself to Invoke so that it runs again on the UI thread.
        /// </summary>
        private delegate void AddRowDelegate(IPodcast podcast);
        public void AddRow(IPodcast podcast)
        {
            if( InvokeRequired )
            {
                // Invoke waits for the UI thread to finish the call, and the return stops this
                // thread from adding the same row a second time.
                Invoke(new AddRowDelegate(AddRow), new object[] { podcast });
                return;
            }

            ProgressWheel.HideProgressWheel(progressWheel);

            SubscriptionPreferenceControl row = new SubscriptionPreferenceControl();
            // Sized once from the list's width at the moment the row is added.
            row.Width = pnlList.Width;
            row.Bind(podcast);
            pnlList.Controls.Add(row);
        }

        public void ShowProgressWheel()
        {
            ProgressWheel.ShowProgressWheel(progressWheel);
        }
        #endregion

        /// <summary>
        /// Starting each event with an empty delegate lets the handlers raise it without a null
        /// check.
        /// </summary>
        public event EventHandler DownloadPathChanged = delegate { };
        public event EventHandler RestoreSubscriptionDownloadPath = delegate { };
        public event EventHandler AutoDownloadChanged = delegate { };
        public event EventHandler<KeyPressEventArgs> PathKeyPressed = delegate { };

        private void btnBrowseDownloadPath_Click(object sender, EventArgs e)
        {
            // Starts the dialog at the current text; on OK the new text raises TextChanged and so
            // DownloadPathChanged.
            folderBrowserDialog.SelectedPath = txtDownloadPath.Text;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtDownloadPath.Text = folderBrowserDialog.SelectedPath;
            }
        }

        public string DownloadPath
        {
            // Only the getter trims, so " C:\Music " set here reads back as "C:\Music".
            get { return txtDownloadPath.Text.Trim(); }
            set { txtDownloadPath.Text = value; }
        }

        private void pnlDownloadFolder_Paint(object sender, PaintEventArgs e)
        {
            // Highlight the download path entry box.
            Color lineColor = Color.FromArgb(171, 173, 179);

            using (var pen = new Pen(lineColor, 1))
            {
                // With the box at (20,10) and size 200x20, the frame is drawn at (14,6) with size
                // 212x28. The white fill at (15,7), 211x27, then covers the inside and leaves a
                // 1-pixel border.
                Point location = new Point(txtDownloadPath.Location.X - 6, txtDownloadPath.Location.Y - 4);
                var widthHeight = new Size(txtDownloadPath.Width + 12, txtDownloadPath.Height + 8);
                e.Graphics.DrawRectangle(pen, location.X, location.Y, widthHeight.Width, widthHeight.Height);
                e.Graphics.FillRectangle(Brushes.White, txtDownloadPath.Location.X - 5, txtDownloadPath.Location.Y - 3, txtDownloadPath.Width + 11, txtDownloadPath.Height + 7);
            }
        }

        private void txtDownloadPath_TextChanged(object sender, EventArgs e)
        {
            // This fires on every keystroke, and Leave raises the same event again, so listeners
            // must accept repeated calls.
            DownloadPathChanged(this, EventArgs.Empty);
        }

        private void lblError_Click(object sender, EventArgs e)
        {
            // Clicking the label does nothing unless an error is currently shown.
            if (!string.IsNullOrEmpty(lblError.Text))
            {
                RestoreSubscriptionDownloadPath(this, EventArgs.Empty);
            }
        }

        private void txtDownloadPath_Leave(object sender, EventArgs e)
        {
            DownloadPathChanged(this, EventArgs.Empty);
        }

        public Label ErrorLabel
        {
            get { return lblError; }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            AutoDownloadChanged(this, EventArgs.Empty);
        }

        public bool AutoDownloadEnabled
        {
            get
            {
                return checkBox1.Checked;
            }
            set
            {
                checkBox1.Checked = value;
            }
        }

        public void EnableSubscriptionSettings(bool enable)
        {
            pnlSubscriptionList.Enabled = enable;
        }

        public IList<IPodcast> GetChangedSubscriptions()
        {
            var result = new List<IPodcast>(pnlList.Controls.Count);
            foreach (Control control in pnlList.Controls)
            {
                // Children of any other type are skipped, and unchanged rows are left out, so the
                // result may be empty.
                var podcastControl = control as SubscriptionPreferenceControl;

                if (podcastControl != null && podcastControl.HasChanged)
                {
                    result.Add(podcastControl.DataSource);
                }
            }

            return result;
        }

        private void txtDownloadPath_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Passes the text box as sender and the same event args, so a listener that sets
            // e.Handled stops the key from being typed.
            PathKeyPressed(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// SuspendLayout holds back layout until the matching ResumeLayout calls at the end, after
        /// every child has been added and configured.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubscriptionPreferencesPanel));
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.extendedTableLayoutPanel1 = new LanviRo.Desktop.Controls.ExtendedTableLayoutPanel();
            this.pnlDownloadFolder = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.txtDownloadPath = new System.Windows.Forms.TextBox();
            this.lblLibraryTitle = new System.Windows.Forms.Label();
            this.btnBrowseDownloadPath = new LanviRo.Desktop.Controls.ExtendedButton();
            this.lblError = new System.Windows.Forms.Label();
            this.pnlSubscriptions = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.pnlSubscriptionList = new LanviRo.Desktop.Controls.RoundedBorderPanel();
            this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
            this.pnlListScrollPanel = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.pnlList = new LanviRo.Desktop.Controls.ExtendedFlowLayoutPanel();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.spaceSlider = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.extendedTableLayoutPanel1.SuspendLayout();
            this.pnlDownloadFolder.SuspendLayout();
            this.pnlSubscriptions.SuspendLayout();
            this.pnlSubscriptionList.SuspendLayout();
            this.pnlListScrollPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // folderBrowserDialog
            // 
            resources.ApplyResources(this.folderBrowserDialog, "folderBrowserDialog");
            // 
            // extendedTableLayoutPanel1
            // 
            resources.ApplyResources(this.extendedTableLayoutPanel1, "extendedTableLayoutPanel1");
            this.extendedTableLayoutPanel1.Controls.Add(this.pnlDownloadFolder, 0, 0);
            this.extendedTableLayoutPanel1.Controls.Add(this.pnlSubscriptions, 0, 1);
            this.extendedTableLayoutPanel1.Name = "extendedTableLayoutPanel1";
            // 
            // pnlDownloadFolder
            // 
            resources.ApplyResources(this.pnlDownloadFolder, "pnlDownloadFolder");
            this.pnlDownloadFolder.Controls.Add(this.txtDownloadPath);
            this.pnlDownloadFolder.Controls.Add(this.lblLibraryTitle);
            this.pnlDownloadFolder.Controls.Add(this.btnBrowseDownloadPath);
            this.pnlDownloadFolder.Controls.Add(this.lblError);
            this.pnlDownloadFolder.Name = "pnlDownloadFolder";
            this.pnlDownloadFolder.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlDownloadFolder_Paint);
            // 
            // txtDownloadPath
            // 
            this.txtDownloadPath.BackColor = System.Drawing.Color.White;
            this.txtDownloadPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDownloadPath.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            resources.ApplyResources(this.txtDownloadPath, "txtDownloadPath");
            this.txtDownloadPath.Name = "txtDownloadPath";
            this.txtDownloadPath.TextChanged += new System.EventHandler(this.txtDownloadPath_TextChanged);
            this.txtDownloadPath.Leave += new System.EventHandler(this.txtDownloadPath_Leave);
            this.txtDownloadPath.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDownloadPath_KeyPress);
            // 
            // lblLibraryTitle
            // 
            this.lblLibraryTitle.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblLibraryTitle, "lblLibraryTitle");
            this.lblLibraryTitle.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.lblLibraryTitle.Name = "lblLibraryTitle";
            // 
            // btnBrowseDownloadPath
            // 
            this.btnBrowseDownloadPath.BackColorEnd = System.Drawing.Color.FromArgb(206, 206, 208);
            this.btnBrowseDownloadPath.BackColorStart = System.Drawing.Color.FromArgb(236, 237, 239);
            this.btnBrowseDownloadPath.BorderColor = System.Drawing.Color.FromArgb(152, 156, 162);
            this.btnBrowseDownloadPath.ButtonType = LanviRo.Desktop.Controls.ButtonType.Normal;
            this.btnBrowseDownloadPath.CornerRadius = 3F;
            this.btnBrowseDownloadPath.DisabledImage = null;
            this.btnBrowseDownloadPath.EmbossedText = false;
            this.btnBrowseDownloadPath.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 236, 237, 239);
            this.btnBrowseDownloadPath.FlatAppearance.BorderSize = 0;
            this.btnBrowseDownloadPath.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnBrowseDownloadPath.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnBrowseDownloadPath.Image = LanviRo.Desktop.Forms.Properties.Resources.OpenedFolder;
            resources.ApplyResources(this.btnBrowseDownloadPath, "btnBrowseDownloadPath");
            this.btnBrowseDownloadPath.Name = "btnBrowseDownloadPath";
            this.btnBrowseDownloadPath.SquareLeft = false;
            this.btnBrowseDownloadPath.SquareRight = false;
            this.btnBrowseDownloadPath.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.btnBrowseDownloadPath.Click += new System.EventHandler(this.btnBrowseDownloadPath_Click);
            // 
            // lblError
            // 
            this.lblError.AutoEllipsis = true;
            this.lblError.BackColor = System.Drawing.Color.Transparent;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.Name = "lblError";
            this.lblError.Click += new System.EventHandler(this.lblError_Click);
            // 
            // pnlSubscriptions
            // 
            resources.ApplyResources(this.pnlSubscriptions, "pnlSubscriptions");
            this.pnlSubscriptions.Controls.Add(this.pnlSubscriptionList);
            this.pnlSubscriptions.Controls.Add(this.checkBox1);
            this.pnlSubscriptions.Name = "pnlSubscriptions";
            // 
            // pnlSubscriptionList
            // 
            resources.ApplyResources(this.pnlSubscriptionList, "pnlSubscriptionList");
            this.pnlSubscriptionList.Controls.Add(this.progressWheel);
            this.pnlSubscriptionList.Controls.Add(this.pnlListScrollPanel);
            this.pnlSubscriptionList.Name = "pnlSubscriptionList";
            this.pnlSubscriptionList.RPBorderColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.pnlSubscriptionList.RPBorderRadius = 4F;
            this.pnlSubscriptionList.RPBorderWidth = 0.75F;
            this.pnlSubscriptionList.RPFillColor = System.Drawing.Color.White;
            this.pnlSubscriptionList.RPHighlightLeft = System.Drawing.Color.Transparent;
            this.pnlSubscriptionList.RPHighlightRight = System.Drawing.Color.Transparent;
            this.pnlSubscriptionList.ShowShadow = false;
            // 
            // progressWheel
            // 
            this.progressWheel.BackColor = System.Drawing.Color.White;
            this.progressWheel.CustomColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.progressWheel, "progressWheel");
            this.progressWheel.Name = "progressWheel";
            // 
            // pnlListScrollPanel
            // 
            resources.ApplyResources(this.pnlListScrollPanel, "pnlListScrollPanel");
            this.pnlListScrollPanel.BackColor = System.Drawing.Color.White;
            this.pnlListScrollPanel.Controls.Add(this.pnlList);
            this.pnlListScrollPanel.Name = "pnlListScrollPanel";
            // 
            // pnlList
            // 
            resources.ApplyResources(this.pnlList, "pnlList");
            this.pnlList.Name = "pnlList";
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            // 
            // spaceSlider
            // 
            resources.ApplyResources(this.spaceSlider, "spaceSlider");
            this.spaceSlider.Name = "spaceSlider";
            // 
            // SubscriptionPreferencesPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.extendedTableLayoutPanel1);
            this.Name = "SubscriptionPreferencesPanel";
            this.extendedTableLayoutPanel1.ResumeLayout(false);
            this.pnlDownloadFolder.ResumeLayout(false);
            this.pnlDownloadFolder.PerformLayout();
            this.pnlSubscriptions.ResumeLayout(false);
            this.pnlSubscriptions.PerformLayout();
            this.pnlSubscriptionList.ResumeLayout(false);
            this.pnlListScrollPanel.ResumeLayout(false);
            this.pnlListScrollPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
