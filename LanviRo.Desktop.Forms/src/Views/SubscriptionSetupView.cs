/*
 * Offers two starting points for an empty podcast library, raising Search or Import when their
 * buttons are clicked. ShowLoading shows the loading row and spinner and disables both buttons
 * until loading ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The right-pane page shown while the library has no podcast subscriptions: it offers to
    /// search the podcast directory or to import the subscriptions of a feed-reader account. Both
    /// actions wait while the library is still loading.
    /// </summary>
    public class SubscriptionSetupView : UserControl
    {
        private TableLayoutPanel pnlContent;
        private Label lblTitle;
        private Label lblSearch;
        private Button btnSearch;
        private Label lblImport;
        private Button btnImport;
        private FlowLayoutPanel pnlLoading;
        private ProgressWheel progressWheel;
        private Label lblLoading;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler Search = delegate { };
        public event EventHandler Import = delegate { };

        public SubscriptionSetupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// May be called from the library's loading thread.
        /// </summary>
        public void ShowLoading(bool loading)
        {
            if (InvokeRequired)
            {
                // Posts the call to the UI thread and returns without waiting; it runs again there
                // with the same flag.
                BeginInvoke(new Action<bool>(ShowLoading), loading);
                return;
            }
            pnlLoading.Visible = loading;
            if (loading)
                ProgressWheel.ShowProgressWheel(progressWheel);
            else
                ProgressWheel.HideProgressWheel(progressWheel);
            // Both buttons are usable exactly when not loading, so neither event can be raised
            // mid-load.
            btnSearch.Enabled = !loading;
            btnImport.Enabled = !loading;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            Search(this, EventArgs.Empty);
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            Import(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        /// <summary>
        /// Seven rows: six sized to their contents and the last taking the remaining height, with
        /// the loading row starting hidden.
        /// </summary>
        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblTitle = new Label();
            lblSearch = new Label();
            btnSearch = new Button();
            lblImport = new Label();
            btnImport = new Button();
            pnlLoading = new FlowLayoutPanel();
            progressWheel = new ProgressWheel();
            lblLoading = new Label();
            pnlContent.SuspendLayout();
            pnlLoading.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblTitle, 0, 0);
            pnlContent.Controls.Add(pnlLoading, 0, 1);
            pnlContent.Controls.Add(lblSearch, 0, 2);
            pnlContent.Controls.Add(btnSearch, 0, 3);
            pnlContent.Controls.Add(lblImport, 0, 4);
            pnlContent.Controls.Add(btnImport, 0, 5);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(30, 30, 30, 0);
            pnlContent.RowCount = 7;
            for (int row = 0; row < 6; row++)
            {
                pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.TabIndex = 0;
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTitle.ForeColor = Color.FromArgb(64, 64, 64);
            lblTitle.Margin = new Padding(0, 0, 0, 15);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = Resources.NoSubscriptionsYet;
            // 
            // pnlLoading
            // 
            pnlLoading.AutoSize = true;
            pnlLoading.Controls.Add(progressWheel);
            pnlLoading.Controls.Add(lblLoading);
            pnlLoading.Margin = new Padding(0, 0, 0, 10);
            pnlLoading.Name = "pnlLoading";
            pnlLoading.Visible = false;
            // 
            // progressWheel
            // 
            progressWheel.Grayscale = true;
            progressWheel.Name = "progressWheel";
            progressWheel.Size = new Size(20, 20);
            // 
            // lblLoading
            // 
            lblLoading.AutoSize = true;
            lblLoading.Margin = new Padding(5, 4, 0, 0);
            lblLoading.Name = "lblLoading";
            lblLoading.Text = Resources.StartupProgressMessageLoading;
            // 
            // lblSearch
            // 
            lblSearch.AutoSize = true;
            lblSearch.ForeColor = Color.FromArgb(64, 64, 64);
            lblSearch.Margin = new Padding(0, 0, 0, 5);
            lblSearch.Name = "lblSearch";
            lblSearch.Text = "Find podcasts to subscribe to in the podcast directory:";
            // 
            // btnSearch
            // 
            btnSearch.AutoSize = true;
            btnSearch.Margin = new Padding(0, 0, 0, 20);
            btnSearch.Name = "btnSearch";
            btnSearch.TabIndex = 0;
            btnSearch.Text = Resources.SearchAny;
            btnSearch.UseVisualStyleBackColor = true;
            btnSearch.Click += btnSearch_Click;
            // 
            // lblImport
            // 
            lblImport.AutoSize = true;
            lblImport.ForeColor = Color.FromArgb(64, 64, 64);
            lblImport.Margin = new Padding(0, 0, 0, 5);
            lblImport.Name = "lblImport";
            lblImport.Text = "Or bring in the subscriptions of your feed reader:";
            // 
            // btnImport
            // 
            btnImport.AutoSize = true;
            btnImport.Name = "btnImport";
            btnImport.TabIndex = 1;
            btnImport.Text = Resources.ImportGRMenuCaption;
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += btnImport_Click;
            // 
            // SubscriptionSetupView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(pnlContent);
            Name = "SubscriptionSetupView";
            Size = new Size(600, 400);
            pnlLoading.ResumeLayout(false);
            pnlLoading.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
