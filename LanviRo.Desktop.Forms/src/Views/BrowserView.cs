/*
 * Provides a right-pane browser with a toolbar. Its buttons only raise events, and the controller
 * acts on the WebBrowser exposed through Browser. Each navigation shows a grey busy wheel, which
 * stays until the controller calls DocumentComplete. The controller enables Back and Forward
 * through UpdateView.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// A right-pane web page with back, forward, home and refresh buttons above it. The buttons
    /// raise GoBack, GoForward, GoHome and RefreshPage; the controller drives the browser and
    /// tells the view which ways it can go and when a page has loaded.
    /// </summary>
    public class BrowserView : UserControl
    {
        private FlowLayoutPanel pnlToolbar;
        private Button btnBack;
        private Button btnForward;
        private Button btnHome;
        private Button btnRefresh;
        private ProgressWheel progressWheel;
        private WebBrowser webBrowser;

        public event EventHandler GoBack = delegate { };
        public event EventHandler GoForward = delegate { };
        public event EventHandler GoHome = delegate { };
        public event EventHandler RefreshPage = delegate { };

        public BrowserView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives the controller the embedded WebBrowser to navigate and to read history and load
        /// events from.
        /// </summary>
        public WebBrowser Browser
        {
            get { return webBrowser; }
        }

        /// <summary>
        /// The forward flag comes first, then the back flag.
        /// </summary>
        public void UpdateView(bool canGoForward, bool canGoBack)
        {
            btnForward.Enabled = canGoForward;
            btnBack.Enabled = canGoBack;
        }

        /// <summary>
        /// Stops the busy wheel that runs from the start of a navigation.
        /// </summary>
        public void DocumentComplete()
        {
            // This is the only place the wheel is hidden, so a navigation that is never followed
            // by this call leaves it spinning.
            ProgressWheel.HideProgressWheel(progressWheel);
        }

        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Runs for every navigation, including clicked links, not just toolbar navigation.
            ProgressWheel.ShowProgressWheel(progressWheel);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            GoBack(this, EventArgs.Empty);
        }

        private void btnForward_Click(object sender, EventArgs e)
        {
            GoForward(this, EventArgs.Empty);
        }

        private void btnHome_Click(object sender, EventArgs e)
        {
            GoHome(this, EventArgs.Empty);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshPage(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        /// <summary>
        /// Back and Forward start disabled until UpdateView says otherwise. The browser is added
        /// before the toolbar, so the Top-docked toolbar is laid out first and the Fill-docked
        /// browser takes the space below it.
        /// </summary>
        private void InitializeComponent()
        {
            pnlToolbar = new FlowLayoutPanel();
            btnBack = new Button();
            btnForward = new Button();
            btnHome = new Button();
            btnRefresh = new Button();
            progressWheel = new ProgressWheel();
            webBrowser = new WebBrowser();
            pnlToolbar.SuspendLayout();
            SuspendLayout();
            // 
            // pnlToolbar
            // 
            pnlToolbar.AutoSize = true;
            pnlToolbar.Controls.Add(btnBack);
            pnlToolbar.Controls.Add(btnForward);
            pnlToolbar.Controls.Add(btnHome);
            pnlToolbar.Controls.Add(btnRefresh);
            pnlToolbar.Controls.Add(progressWheel);
            pnlToolbar.Dock = DockStyle.Top;
            pnlToolbar.Name = "pnlToolbar";
            pnlToolbar.Padding = new Padding(3);
            pnlToolbar.TabIndex = 0;
            // 
            // btnBack
            // 
            btnBack.AutoSize = true;
            btnBack.Enabled = false;
            btnBack.Name = "btnBack";
            btnBack.TabIndex = 0;
            btnBack.Text = "Back";
            btnBack.UseVisualStyleBackColor = true;
            btnBack.Click += btnBack_Click;
            // 
            // btnForward
            // 
            btnForward.AutoSize = true;
            btnForward.Enabled = false;
            btnForward.Name = "btnForward";
            btnForward.TabIndex = 1;
            btnForward.Text = "Forward";
            btnForward.UseVisualStyleBackColor = true;
            btnForward.Click += btnForward_Click;
            // 
            // btnHome
            // 
            btnHome.AutoSize = true;
            btnHome.Name = "btnHome";
            btnHome.TabIndex = 2;
            btnHome.Text = "Home";
            btnHome.UseVisualStyleBackColor = true;
            btnHome.Click += btnHome_Click;
            // 
            // btnRefresh
            // 
            btnRefresh.AutoSize = true;
            btnRefresh.Name = "btnRefresh";
            btnRefresh.TabIndex = 3;
            btnRefresh.Text = Resources.RefreshMenuItemCaption;
            btnRefresh.UseVisualStyleBackColor = true;
            btnRefresh.Click += btnRefresh_Click;
            // 
            // progressWheel
            // 
            progressWheel.Grayscale = true;
            progressWheel.Margin = new Padding(6, 5, 3, 3);
            progressWheel.Name = "progressWheel";
            progressWheel.Size = new Size(20, 20);
            progressWheel.Visible = false;
            // 
            // webBrowser
            // 
            webBrowser.Dock = DockStyle.Fill;
            webBrowser.Name = "webBrowser";
            webBrowser.TabIndex = 1;
            webBrowser.Navigating += webBrowser_Navigating;
            // 
            // BrowserView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(webBrowser);
            Controls.Add(pnlToolbar);
            Dock = DockStyle.Fill;
            Name = "BrowserView";
            Size = new Size(600, 400);
            pnlToolbar.ResumeLayout(false);
            pnlToolbar.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
