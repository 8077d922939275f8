/*
 * A user control for picking which media kinds to sync. It has four rows, each a checkbox with a
 * refine link beside it, and a boxed activation option with a button and a help link. Per-kind
 * show flags gate the Checked and Enable setters, so a row must be made visible before it can be
 * checked or enabled. A change in a checkbox's visibility reruns UpdateView, which restacks the
 * visible rows on a grid that the constructor takes from the designer positions. Checkbox changes
 * and link clicks are relayed as SyncSelected and LinkClicked, while the button and help link
 * raise ActivateMode and VisitHelp.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;
using Infragistics.Win;
using Microsoft.VisualBasic;
using MediaType = Solbenex.Components.Common.MediaType;

namespace LanviRo.Desktop.Views
{
	/// <summary>
	/// Panel with one checkbox and one refine link per media kind, plus an optional activation box.
	/// A kind's row can be changed only while its Visible flag is set.
	/// </summary>
	public class MediaSyncSelectorPanel : UserControl, IMediaSyncSelectorPanel
	{
		/// <summary>
		/// Top of the first visible row, read from the Music checkbox's designer position.
		/// UpdateView always starts stacking here, whichever row comes first.
		/// </summary>
		private readonly int y0;
        /// <summary>
        /// Vertical step between stacked rows. It is the designer gap from Music to Pictures and is
        /// added once after each visible row.
        /// </summary>
        private readonly int yDelta;
        /// <summary>
        /// Left edge for every checkbox, taken from Music's designer X, so all boxes share one
        /// column after a relayout.
        /// </summary>
        private readonly int x1;
        /// <summary>
        /// Left edge for every refine link, taken from lnkMusic's X. Moving that one link in the
        /// designer moves the whole link column.
        /// </summary>
        private readonly int x2;

        /// <summary>
        /// Show flags start false and nothing in construction sets them. On a fresh panel, every
        /// Checked and Enable setter is ignored until the matching Visible setter runs.
        /// </summary>
        private bool showPictures;
        private bool showVideos;
        private bool showMusic;
        private bool showSubscriptions;

        private readonly System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkVideos;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkMusic;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkPictures;
        private Infragistics.Win.Misc.UltraLabel lblChooseMedia;
        private System.Windows.Forms.LinkLabel lnkPictures;
        private System.Windows.Forms.LinkLabel lnkMusic;
        private System.Windows.Forms.LinkLabel lnkVideos;
        private LanviRo.Desktop.Controls.ExtendedButton btnActivate;
        private LanviRo.Desktop.Controls.RoundedBorderGradientPanel pnlActivationOption;
        private Infragistics.Win.Misc.UltraLabel lblHelpTitle;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Infragistics.Win.Misc.UltraLabel lblHelpDesc;
        private System.Windows.Forms.LinkLabel lnkLearnMore;
        private System.Windows.Forms.LinkLabel lnkSubscriptions;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkSubscriptions;

        /// <summary>
        /// Localizable, so the designer stores the caption per culture. The value goes straight to
        /// the checkbox text.
        /// </summary>
        [Localizable(true)]
        public string PicturesText
        {
            get
            {
                return chkPictures.Text;
            }
            set
            {
                chkPictures.Text = value;
            }
        }

        [Localizable(true)]
        public string MusicText
        {
            get
            {
                return chkMusic.Text;
            }
            set
            {
                chkMusic.Text = value;
            }
        }

        [Localizable(true)]
        public string VideosText
        {
            get
            {
                return chkVideos.Text;
            }
            set
            {
                chkVideos.Text = value;
            }
        }

        [Localizable(true)]
        public string SubscriptionsText
        {
            get
            {
                return chkSubscriptions.Text;
            }
            set
            {
                chkSubscriptions.Text = value;
            }
        }

		/// <summary>
		/// The getter reads the checkbox without Invoke, so it runs on the calling thread. Only the
		/// setter is marshalled.
		/// </summary>
		public bool PicturesChecked
		{
            get
            {
                return chkPictures.Checked;
            }
		    set
		    {
		        if (showPictures)
                {
                    // Setting the box and showing its refine link run together on the UI thread,
                    // and Invoke blocks the caller until both are done. When Pictures is hidden,
                    // the value is dropped silently and the getter keeps returning the old state.
                    this.Invoke(new MethodInvoker(() =>
                                                      {
                                                          chkPictures.Checked = value;
                                                          // Unchecking through this setter also hides the
                                                          // refine link, so a link shown this way always
                                                          // belongs to a checked kind.
                                                          lnkPictures.Visible = value;
                                                      }));
                }
            }
		}

        /// <summary>
        /// Same pattern as PicturesChecked. It is ignored unless MusicVisible is set, and otherwise
        /// sets the box and lnkMusic visibility together on the UI thread.
        /// </summary>
        public bool MusicChecked
        {
            get
            {
                return chkMusic.Checked;
            }
            set
            {
                if (showMusic)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        chkMusic.Checked = value;
                        lnkMusic.Visible = value;
                    }));
                }
            }
        }

        public bool VideosChecked
        {
            get
            {
                return chkVideos.Checked;
            }

            set
            {
                if (showVideos)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        chkVideos.Checked = value;
                        lnkVideos.Visible = value;
                    }));
                }
            }
        }

        /// <summary>
        /// Setting this raises SyncSelected through chkSubscriptions_CheckedChanged, with
        /// MediaType.Music and the true flag.
        /// </summary>
        public bool SubscriptionsChecked
        {
            get
            {
                return chkSubscriptions.Checked;
            }

            set
            {
                if (showSubscriptions)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        chkSubscriptions.Checked = value;
                        lnkSubscriptions.Visible = value;
                    }));
                }
            }
        }

		/// <summary>
		/// The getter reads only the checkbox; the setter keeps the link in step. Unlike the
		/// Checked setters, this one runs on the calling thread without Invoke.
		/// </summary>
		public bool EnablePictures
		{
            get
            {
                return chkPictures.Enabled;
            }
            set
            {
                // Ignored while the row is hidden. The checkbox and its link are always enabled or
                // disabled together.
                if (showPictures)
                {
                    chkPictures.Enabled = value;
                    lnkPictures.Enabled = value;
                }
            }
		}

        public bool EnableMusic
        {
            get
            {
                return chkMusic.Enabled;
            }
            set
            {
                if (showMusic)
                {
                    chkMusic.Enabled = value;
                    lnkMusic.Enabled = value;
                }
            }
        }

        public bool EnableVideos
        {
            get
            {
                return chkVideos.Enabled;
            }
            set
            {
                if (showVideos)
                {
                    chkVideos.Enabled = value;
                    lnkVideos.Enabled = value;
                }
            }
        }

        public bool EnableSubscriptions
        {
            get
            {
                return chkSubscriptions.Enabled;
            }
            set
            {
                if (showSubscriptions)
                {
                    chkSubscriptions.Enabled = value;
                    lnkSubscriptions.Enabled = value;
                }
            }
        }

		/// <summary>
		/// The getter returns the flag rather than chkPictures.Visible. Control.Visible also reads
		/// false while a parent is hidden, which would make UpdateView skip rows that are only
		/// temporarily off screen.
		/// </summary>
		public bool PicturesVisible
		{
            get
            {
                return showPictures;
            }
            set
            {
                // The flag must be set before Visible changes, because the VisibleChanged handler
                // relays out from these flags, not from the boxes' own Visible.
                showPictures = value;
                chkPictures.Visible = value;
                // Hiding a row also hides its link. Showing a row leaves the link alone, since the
                // link follows the Checked setter instead.
                if (!value)
                {
                    lnkPictures.Visible = false;
                }
            }
		}

        /// <summary>
        /// Hiding Music moves every later visible row up one step, because Music is first in
        /// UpdateView's order.
        /// </summary>
        public bool MusicVisible
        {
            get
            {
                return showMusic;
            }
            set
            {
                showMusic = value;
                chkMusic.Visible = value;
                if (!value)
                {
                    lnkMusic.Visible = false;
                }
            }
        }

        public bool VideosVisible
        {
            get
            {
                return showVideos;
            }
            set
            {
                showVideos= value;
                chkVideos.Visible = value;
                if (!value)
                {
                    lnkVideos.Visible = false;
                }
            }
        }

        /// <summary>
        /// Subscriptions is stacked last, so toggling it never moves the other rows.
        /// </summary>
        public bool SubscriptionsVisible
        {
            get
            {
                return showSubscriptions;
            }
            set
            {
                showSubscriptions = value;
                chkSubscriptions.Visible = value;
                if (!value)
                {
                    lnkSubscriptions.Visible = false;
                }
            }
        }

        /// <summary>
        /// Only shows or hides the activation box. Its title and description are set separately.
        /// </summary>
        public bool EnableActivationOption
		{
            // Reads Control.Visible, so this returns false while the panel or a parent is hidden,
            // even if it was set true.
            get
            {
                return pnlActivationOption.Visible;
            }
            set
            {
                pnlActivationOption.Visible = value;
            }
		}

        /// <summary>
        /// Text for the title label, which sits in row 0, column 0 of the activation box's table.
        /// </summary>
        [Localizable(true)]
        public string ActivationTitle
        {
            get
            {
                return lblHelpTitle.Text;
            }
            set
            {
                lblHelpTitle.Text = value;
            }
        }

        /// <summary>
        /// Text for the description label in row 1 below the title. That label has UseMnemonic off,
        /// so an ampersand in the text is drawn literally.
        /// </summary>
        [Localizable(true)]
        public string ActivationDesc
        {
            get
            {
                return lblHelpDesc.Text;
            }
            set
            {
                lblHelpDesc.Text = value;
            }
        }

		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event EventHandler<MediaSyncSelectedEventArgs> SyncSelected = (d, e) => { };
        /// <summary>
        /// Raised by the refine links with the same argument type as SyncSelected, so one handler
        /// shape fits both events.
        /// </summary>
        public event EventHandler<MediaSyncSelectedEventArgs> LinkClicked = (d, e) => { };
	    /// <summary>
	    /// ActivateMode and VisitHelp pass the panel as sender and EventArgs.Empty, so they carry
	    /// no media kind.
	    /// </summary>
	    public event EventHandler ActivateMode = (d, e) => { };
	    public event EventHandler VisitHelp = (d, e) => { };

	    /// <summary>
	    /// Steps run in order: build controls, read the row grid, hook visibility, theme the links,
	    /// then force the window handle.
	    /// </summary>
	    public MediaSyncSelectorPanel()
		{
            // Must run first, because the grid values below are read from the positions it sets.
            InitializeComponent();

            // The row grid comes from the designer layout, so Pictures must sit directly below
            // Music there. Music at 40 and Pictures at 65 give yDelta = 25. If Pictures were
            // placed above Music, yDelta would be negative and the rows would stack upward.
            y0 = chkMusic.Location.Y;
            yDelta = chkPictures.Location.Y - chkMusic.Location.Y;

            // Both columns come from the Music row's designer placement, and UpdateView reuses
            // them for all four rows.
            x1 = chkMusic.Location.X;
            x2 = lnkMusic.Location.X;

            // Any change in a box's visibility reruns the layout. This covers the Visible setters
            // and changes in a parent's visibility.
            chkMusic.VisibleChanged += OnVisibleChanged;
            chkVideos.VisibleChanged += OnVisibleChanged;
            chkPictures.VisibleChanged += OnVisibleChanged;
            chkSubscriptions.VisibleChanged += OnVisibleChanged;

            // The theme lookup is skipped in the designer. If the theme has no color for this key,
            // the designer color is kept.
            if (GetService(typeof (System.ComponentModel.Design.IDesignerHost)) == null && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                // Only LinkColor is themed. ActiveLinkColor and VisitedLinkColor keep the
                // DodgerBlue set in InitializeComponent, and lnkLearnMore is not themed at all.
                lnkMusic.LinkColor = LanviRo.Desktop.Themes.ThemeManager.Instance.GetColor("MediaSyncPanelLinkColor") ?? lnkMusic.LinkColor;
                lnkVideos.LinkColor = LanviRo.Desktop.Themes.ThemeManager.Instance.GetColor("MediaSyncPanelLinkColor") ?? lnkVideos.LinkColor;
                lnkPictures.LinkColor = LanviRo.Desktop.Themes.ThemeManager.Instance.GetColor("MediaSyncPanelLinkColor") ?? lnkPictures.LinkColor;
                lnkSubscriptions.LinkColor = LanviRo.Desktop.Themes.ThemeManager.Instance.GetColor("MediaSyncPanelLinkColor") ?? lnkSubscriptions.LinkColor;
            }

	        // Invoke throws while the control has no window handle, so the handle is created here.
	        // This lets the Checked setters work before the panel is shown, and it ties the handle
	        // to the thread that built the panel.
	        CreateHandle();
		}

        /// <summary>
        /// Shared by all four checkboxes. It ignores the sender and relays the whole panel, so one
        /// change repositions every visible row.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void chkPictures_CheckedChanged(object sender, EventArgs e)
        {
            // Raised for any change of Checked, so the Checked setters also trigger it, on the UI
            // thread.
            SyncSelected(sender, new MediaSyncSelectedEventArgs(MediaType.Picture));
        }

        private void chkMusic_CheckedChanged(object sender, EventArgs e)
        {
            // The args are built from only the kind. Handlers read the new state from the sender
            // checkbox or from the Checked properties.
            SyncSelected(sender, new MediaSyncSelectedEventArgs(MediaType.Music));
        }

        private void chkVideos_CheckedChanged(object sender, EventArgs e)
        {
            SyncSelected(sender, new MediaSyncSelectedEventArgs(MediaType.Video));
        }

        private void chkSubscriptions_CheckedChanged(object sender, EventArgs e)
        {
            // Subscriptions share MediaType.Music with the music row, and only the true argument
            // tells the two apart for handlers.
            SyncSelected(sender, new MediaSyncSelectedEventArgs(MediaType.Music, true));
        }

        private void lnkPictures_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The LinkLabelLinkClickedEventArgs are dropped; only the kind is forwarded, with the
            // clicked link as sender.
            LinkClicked(sender, new MediaSyncSelectedEventArgs(MediaType.Picture));
        }

        private void lnkMusic_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkClicked(sender, new MediaSyncSelectedEventArgs(MediaType.Music));
        }

        private void lnkVideos_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkClicked(sender, new MediaSyncSelectedEventArgs(MediaType.Video));
        }

        private void lnkSubscriptions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same Music type with the true flag as the subscriptions checkbox, so handlers must
            // check the flag.
            LinkClicked(sender, new MediaSyncSelectedEventArgs(MediaType.Music, true));
        }

		private void btnActivate_Click(object sender, EventArgs e)
		{
            // The sender is the panel, not the button.
            ActivateMode(this, EventArgs.Empty);
		}

        /// <summary>
        /// Stacks the visible rows in a fixed order (Music, Pictures, Videos, Subscriptions) so
        /// hidden rows leave no gap. For example, with y0 = 40, yDelta = 25 and Music hidden,
        /// Pictures goes to 40 and Videos to 65. Hidden rows keep their last location.
        /// </summary>
        private void UpdateView()
        {
            // curY advances only after a visible row is placed, which is what closes the gaps left
            // by hidden rows.
            var curY = y0;
            if (MusicVisible)
            {
                chkMusic.Location = new Point(x1,curY);
                lnkMusic.Location = new Point(x2, curY);
                curY += yDelta;
            }
            if (PicturesVisible)
            {
                chkPictures.Location = new Point(x1, curY);
                lnkPictures.Location = new Point(x2, curY);
                curY += yDelta;
            }
            if (VideosVisible)
            {
                chkVideos.Location = new Point(x1, curY);
                lnkVideos.Location = new Point(x2, curY);
                curY += yDelta;
            }
            if (SubscriptionsVisible)
            {
                // With all four rows visible, y0 = 40 and yDelta = 25, the rows land at 40, 65 and
                // 90, and Subscriptions lands at 115. No step follows because nothing is stacked
                // after it.
                chkSubscriptions.Location = new Point(x1, curY);
                lnkSubscriptions.Location = new Point(x2, curY);
            }
        }

        private void lnkLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The sender is the panel, as with ActivateMode, not lnkLearnMore.
            VisitHelp(this, EventArgs.Empty);
        }

        /// <summary>
        /// components is disposed only on an explicit Dispose and when non-null. base.Dispose then
        /// disposes the child controls held in Controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every child, applies per-culture resources for text, fonts and positions, and
        /// attaches all handlers, so the Checked setters raise SyncSelected from the first call.
        /// Layout stays suspended until every control is added, then runs once. In the activation
        /// table, title, description and the Learn more link fill column 0, rows 0 to 2. The button
        /// sits in column 1 and spans all three rows. The four checkboxes and their links are added
        /// directly to the panel, where UpdateView positions them.
        /// </summary>
        private void InitializeComponent()
        {
            var appearance4 = new Infragistics.Win.Appearance();
            var resources = new ComponentResourceManager(typeof(MediaSyncSelectorPanel));
            var appearance16 = new Infragistics.Win.Appearance();
            var appearance27 = new Infragistics.Win.Appearance();
            var appearance6 = new Infragistics.Win.Appearance();
            var appearance23 = new Infragistics.Win.Appearance();
            var appearance2 = new Infragistics.Win.Appearance();
            var appearance9 = new Infragistics.Win.Appearance();
            chkVideos = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            chkMusic = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            chkPictures = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            lblChooseMedia = new Infragistics.Win.Misc.UltraLabel();
            lnkPictures = new LinkLabel();
            lnkMusic = new LinkLabel();
            lnkVideos = new LinkLabel();
            pnlActivationOption = new RoundedBorderGradientPanel();
            tableLayoutPanel1 = new TableLayoutPanel();
            lblHelpDesc = new Infragistics.Win.Misc.UltraLabel();
            btnActivate = new ExtendedButton();
            lblHelpTitle = new Infragistics.Win.Misc.UltraLabel();
            lnkLearnMore = new LinkLabel();
            lnkSubscriptions = new LinkLabel();
            chkSubscriptions = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            pnlActivationOption.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            // chkVideos
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            appearance4.ForeColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            chkVideos.Appearance = appearance4;
            resources.ApplyResources(chkVideos, "chkVideos");
            chkVideos.Name = "chkVideos";
            chkVideos.CheckedChanged += chkVideos_CheckedChanged;

            // chkMusic
            resources.ApplyResources(appearance16.FontData, "appearance16.FontData");
            appearance16.ForeColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance16, "appearance16");
            appearance16.ForceApplyResources = "FontData|";
            chkMusic.Appearance = appearance16;
            resources.ApplyResources(chkMusic, "chkMusic");
            chkMusic.Name = "chkMusic";
            chkMusic.CheckedChanged += chkMusic_CheckedChanged;

            // chkPictures
            resources.ApplyResources(appearance27.FontData, "appearance27.FontData");
            appearance27.ForeColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance27, "appearance27");
            appearance27.ForceApplyResources = "FontData|";
            chkPictures.Appearance = appearance27;
            resources.ApplyResources(chkPictures, "chkPictures");
            chkPictures.Name = "chkPictures";
            chkPictures.CheckedChanged += chkPictures_CheckedChanged;

            // lblChooseMedia
            appearance6.BackColor = Color.Transparent;
            appearance6.ForeColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            resources.ApplyResources(appearance6, "appearance6");
            appearance6.ForceApplyResources = "FontData|";
            lblChooseMedia.Appearance = appearance6;
            resources.ApplyResources(lblChooseMedia, "lblChooseMedia");
            lblChooseMedia.Name = "lblChooseMedia";
            lblChooseMedia.UseAppStyling = false;

            // lnkPictures
            lnkPictures.ActiveLinkColor = Color.DodgerBlue;
            resources.ApplyResources(lnkPictures, "lnkPictures");
            lnkPictures.BackColor = Color.Transparent;
            lnkPictures.DisabledLinkColor = Color.FromArgb(200, 200, 200);
            lnkPictures.ForeColor = Color.DodgerBlue;
            lnkPictures.LinkColor = Color.DodgerBlue;
            lnkPictures.Name = "lnkPictures";
            lnkPictures.TabStop = true;
            lnkPictures.VisitedLinkColor = Color.DodgerBlue;
            lnkPictures.LinkClicked += lnkPictures_LinkClicked;

            // lnkMusic
            lnkMusic.ActiveLinkColor = Color.DodgerBlue;
            resources.ApplyResources(lnkMusic, "lnkMusic");
            lnkMusic.BackColor = Color.Transparent;
            lnkMusic.DisabledLinkColor = Color.FromArgb(200, 200, 200);
            lnkMusic.ForeColor = Color.DodgerBlue;
            lnkMusic.LinkColor = Color.DodgerBlue;
            lnkMusic.Name = "lnkMusic";
            lnkMusic.TabStop = true;
            lnkMusic.VisitedLinkColor = Color.DodgerBlue;
            lnkMusic.LinkClicked += lnkMusic_LinkClicked;

            // lnkVideos
            lnkVideos.ActiveLinkColor = Color.DodgerBlue;
            resources.ApplyResources(lnkVideos, "lnkVideos");
            lnkVideos.BackColor = Color.Transparent;
            lnkVideos.DisabledLinkColor = Color.FromArgb(200, 200, 200);
            lnkVideos.ForeColor = Color.DodgerBlue;
            lnkVideos.LinkColor = Color.DodgerBlue;
            lnkVideos.Name = "lnkVideos";
            lnkVideos.TabStop = true;
            lnkVideos.VisitedLinkColor = Color.DodgerBlue;
            lnkVideos.LinkClicked += lnkVideos_LinkClicked;

            // pnlActivationOption
            resources.ApplyResources(pnlActivationOption, "pnlActivationOption");
            pnlActivationOption.Controls.Add(tableLayoutPanel1);
            pnlActivationOption.GradientStartColor = Color.White;
            pnlActivationOption.GradientStopColor = Color.WhiteSmoke;
            pnlActivationOption.Name = "pnlActivationOption";
            pnlActivationOption.RPBorderColor = Color.Silver;
            pnlActivationOption.RPBorderRadius = 6f;
            pnlActivationOption.RPBorderWidth = 0.5f;
            pnlActivationOption.RPFillColor = Color.Transparent;
            pnlActivationOption.RPHighlightLeft = Color.Transparent;
            pnlActivationOption.RPHighlightRight = Color.Transparent;
            pnlActivationOption.ShowShadow = false;

            // tableLayoutPanel1
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.BackColor = Color.Transparent;
            tableLayoutPanel1.Controls.Add(lblHelpDesc, 0, 1);
            tableLayoutPanel1.Controls.Add(btnActivate, 1, 0);
            tableLayoutPanel1.Controls.Add(lblHelpTitle, 0, 0);
            tableLayoutPanel1.Controls.Add(lnkLearnMore, 0, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            // lblHelpDesc
            resources.ApplyResources(lblHelpDesc, "lblHelpDesc");
            appearance23.BackColor = Color.Transparent;
            appearance23.ForeColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance23.FontData, "appearance23.FontData");
            resources.ApplyResources(appearance23, "appearance23");
            appearance23.ForceApplyResources = "FontData|";
            lblHelpDesc.Appearance = appearance23;
            lblHelpDesc.Name = "lblHelpDesc";
            lblHelpDesc.UseAppStyling = false;
            lblHelpDesc.UseMnemonic = false;

            // btnActivate
            resources.ApplyResources(btnActivate, "btnActivate");
            btnActivate.BackColor = SystemColors.Control;
            btnActivate.BackColorEnd = Color.Gainsboro;
            btnActivate.BackColorStart = Color.WhiteSmoke;
            btnActivate.BorderColor = Color.LightGray;
            btnActivate.ButtonType = ButtonType.Normal;
            btnActivate.CornerRadius = 4f;
            btnActivate.DisabledImage = null;
            btnActivate.EmbossedText = false;
            btnActivate.FlatAppearance.BorderColor = Color.FromArgb(1, 245, 245, 245);
            btnActivate.FlatAppearance.BorderSize = 0;
            btnActivate.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnActivate.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnActivate.ForeColor = Color.FromArgb(64, 64, 64);
            btnActivate.Image = null;
            btnActivate.Name = "btnActivate";
            tableLayoutPanel1.SetRowSpan(btnActivate, 3);
            btnActivate.SquareLeft = false;
            btnActivate.SquareRight = false;
            btnActivate.ToggleState = State.Normal;
            btnActivate.UseVisualStyleBackColor = false;
            btnActivate.Click += btnActivate_Click;

            // lblHelpTitle
            resources.ApplyResources(lblHelpTitle, "lblHelpTitle");
            appearance2.BackColor = Color.Transparent;
            appearance2.ForeColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            lblHelpTitle.Appearance = appearance2;
            lblHelpTitle.Name = "lblHelpTitle";
            lblHelpTitle.UseAppStyling = false;

            // lnkLearnMore
            lnkLearnMore.ActiveLinkColor = Color.DodgerBlue;
            resources.ApplyResources(lnkLearnMore, "lnkLearnMore");
            lnkLearnMore.BackColor = Color.Transparent;
            lnkLearnMore.DisabledLinkColor = Color.FromArgb(200, 200, 200);
            lnkLearnMore.ForeColor = Color.DodgerBlue;
            lnkLearnMore.LinkColor = Color.DodgerBlue;
            lnkLearnMore.Name = "lnkLearnMore";
            lnkLearnMore.TabStop = true;
            lnkLearnMore.UseCompatibleTextRendering = true;
            lnkLearnMore.VisitedLinkColor = Color.DodgerBlue;
            lnkLearnMore.LinkClicked += lnkLearnMore_LinkClicked;

            // lnkSubscriptions
            lnkSubscriptions.ActiveLinkColor = Color.DodgerBlue;
            resources.ApplyResources(lnkSubscriptions, "lnkSubscriptions");
            lnkSubscriptions.BackColor = Color.Transparent;
            lnkSubscriptions.DisabledLinkColor = Color.FromArgb(200, 200, 200);
            lnkSubscriptions.ForeColor = Color.DodgerBlue;
            lnkSubscriptions.LinkColor = Color.DodgerBlue;
            lnkSubscriptions.Name = "lnkSubscriptions";
            lnkSubscriptions.TabStop = true;
            lnkSubscriptions.VisitedLinkColor = Color.DodgerBlue;
            lnkSubscriptions.LinkClicked += lnkSubscriptions_LinkClicked;

            // chkSubscriptions
            resources.ApplyResources(appearance9.FontData, "appearance9.FontData");
            appearance9.ForeColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance9, "appearance9");
            appearance9.ForceApplyResources = "FontData|";
            chkSubscriptions.Appearance = appearance9;
            resources.ApplyResources(chkSubscriptions, "chkSubscriptions");
            chkSubscriptions.Name = "chkSubscriptions";
            chkSubscriptions.CheckedChanged += chkSubscriptions_CheckedChanged;

            // MediaSyncSelectorPanel
            AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            Controls.Add(lnkSubscriptions);
            Controls.Add(chkSubscriptions);
            Controls.Add(pnlActivationOption);
            Controls.Add(lnkVideos);
            Controls.Add(lnkMusic);
            Controls.Add(lnkPictures);
            Controls.Add(chkVideos);
            Controls.Add(chkMusic);
            Controls.Add(chkPictures);
            Controls.Add(lblChooseMedia);
            Name = "MediaSyncSelectorPanel";
            pnlActivationOption.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
