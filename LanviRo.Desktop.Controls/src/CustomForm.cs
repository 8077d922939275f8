/*
 * A base window that adds a bottom status bar, an optional fixed-size border and a top menu. The
 * constructor turns on double-buffered user painting, builds the status bar and sets the icon.
 * OnLoad applies ShowStatusBar and AllowResizing only once, so both must be set before the form
 * loads. While resizing is allowed, the status bar's Paint handler can tint it and draws a grey
 * top border.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using LanviRo.Desktop.Controls.Properties;

using Infragistics.Win;
using System.Drawing.Drawing2D;

namespace LanviRo.Desktop.Controls {
	public class CustomForm : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		protected Infragistics.Win.UltraWinStatusBar.UltraStatusBar MainStatusBarPanel;

		public ColorBlend HeaderColorBlend { get; set; }
		public bool ExitApplicationOnClose { get; set; }
		public Color StatusBarColor { get; set; }
		public bool AllowResizing { get; set; }

        private bool showStatusBar = true;
        public bool ShowStatusBar {
            get { 
                return showStatusBar; 
            }
            set { 
                showStatusBar = value; 
            }
        }

		public CustomForm() {
			AllowResizing = true;
			StatusBarColor = Color.Empty;
			DoubleBuffered = true;
			// UserPaint with OptimizedDoubleBuffer draws off-screen to reduce flicker, and
			// UpdateStyles applies these style bits to the window.
			SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();
			InitializeComponent();
			Icon = Resources.lanviRo;
		}

		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		[SuppressMessage("Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase")]
		protected override CreateParams CreateParams {
			get {
				var cp = base.CreateParams;
				return cp;
			}
		}

		public virtual void SetTitle(string title) {
			// Invoke runs the assignment on the thread that created the handle and blocks until it
			// finishes, so background threads can call SetTitle.
			if (this.InvokeRequired) {
				this.Invoke(
					new MethodInvoker(() => {
						this.Text = title;
					})
				);
			} else {
				this.Text = title;
			}
		}
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
            MainStatusBarPanel.Visible = ShowStatusBar;

			// With resizing off, the border becomes fixed and 5 to 6 pixels of padding keep docked
			// children off the edge.
			if (!AllowResizing) {
				FormBorderStyle = FormBorderStyle.FixedSingle;
				this.Padding = new Padding(5, 6, 5, 5);
			}
		}

		private void mainStatusBar_Paint(object sender, PaintEventArgs e) {
			if (AllowResizing) {
				var ctrl = (Control)sender;
				// Color.Empty, the constructor's default, skips the fill, and equal start and end
				// colours make the gradient a solid fill.
				if (StatusBarColor != Color.Empty) {
					using (var brush = new LinearGradientBrush(ctrl.ClientRectangle, StatusBarColor,
															   StatusBarColor, 90f))
						e.Graphics.FillRectangle(brush, ctrl.ClientRectangle);
				}

				using (var borderPen = new Pen(Color.FromArgb(100, 100, 100)))
					e.Graphics.DrawLine(borderPen, 0, 0, ctrl.Width, 0);
			}
		}

		public void AddTopMenuStrip(MenuStrip menuStrip) {			
			menuStrip.Dock = DockStyle.Top;
			menuStrip.BackColor = Color.FromArgb(198, 198, 198);
			Controls.Add (menuStrip);
			MainMenuStrip = menuStrip;
			MainMenuStrip.Show ();
		}

		#region Windows

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing) {
			// InitializeComponent never assigns components, so this check is what stops a null
			// dereference.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			var appearance1 = new Infragistics.Win.Appearance();
			this.MainStatusBarPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
			this.SuspendLayout();
			// 
			// MainStatusBarPanel
			//
			appearance1.BackColor = Color.FromArgb(182, 182, 182);
			this.MainStatusBarPanel.Appearance = appearance1;
			this.MainStatusBarPanel.Location = new System.Drawing.Point(1, 418);
			this.MainStatusBarPanel.Name = "MainStatusBarPanel";
			this.MainStatusBarPanel.Size = new System.Drawing.Size(713, 23);
			this.MainStatusBarPanel.SizeGripVisible = Infragistics.Win.DefaultableBoolean.False;
			this.MainStatusBarPanel.TabIndex = 32;
			this.MainStatusBarPanel.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.MainStatusBarPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.mainStatusBar_Paint);
			// 
			// CustomForm
			// 
			this.Controls.Add(this.MainStatusBarPanel);
			this.Name = "CustomForm";
			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code
		#endregion
	}
}
