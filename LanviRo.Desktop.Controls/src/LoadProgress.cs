/*
 * A strip control with a right-aligned status label and a progress wheel docked on its right,
 * which starts hidden. Callers on other threads can use its public methods: each one re-posts
 * itself to the UI thread with BeginInvoke and returns before the change is applied.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace LanviRo.Desktop.Controls
{
	public class LoadProgress : UserControl
	{
		private IContainer components;
		private ProgressWheel progressWheel;
		private Label progressText;
		public LoadProgress()
		{
			DoubleBuffered = true;

			SetStyle(ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);

			UpdateStyles();

			InitializeComponent();
		}

		public void ShowProgress()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(ShowProgress));
				return;
			}
			ProgressWheel.ShowProgressWheel(progressWheel);
		}

		public void HideProgress()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(HideProgress));
				return;
			}
			ProgressWheel.HideProgressWheel(progressWheel);
		}

		public void SetProgresText(string text)
		{
			if (InvokeRequired)
			{
				// The text goes along as the invoke argument, so the queued call applies the value
				// given at call time.
				BeginInvoke(new SetProgresTextDelegate(SetProgresText), text);
				return;
			}

			progressText.Text = text;
		}

		delegate void SetProgresTextDelegate(string text);

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.progressText = new System.Windows.Forms.Label();
			this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
			this.SuspendLayout();
			// 
			// progressText
			// 
			this.progressText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.progressText.BackColor = System.Drawing.Color.Transparent;
			this.progressText.Location = new System.Drawing.Point(0, 0);
			this.progressText.Name = "progressText";
			this.progressText.Padding = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.progressText.Size = new System.Drawing.Size(215, 21);
			this.progressText.TabIndex = 1;
			this.progressText.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// progressWheel
			// 
			this.progressWheel.BackColor = System.Drawing.Color.Transparent;
			this.progressWheel.CustomColor = System.Drawing.Color.Empty;
			this.progressWheel.Dock = System.Windows.Forms.DockStyle.Right;
			this.progressWheel.Grayscale = true;
			this.progressWheel.Location = new System.Drawing.Point(224, 0);
			this.progressWheel.Name = "progressWheel";
			this.progressWheel.Size = new System.Drawing.Size(16, 21);
			this.progressWheel.TabIndex = 0;
			this.progressWheel.Visible = false;
			// 
			// LoadProgress
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImage = global::LanviRo.Desktop.Controls.Properties.Resources.menuBG;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.Controls.Add(this.progressText);
			this.Controls.Add(this.progressWheel);
			this.DoubleBuffered = true;
			this.Name = "LoadProgress";
			this.Size = new System.Drawing.Size(240, 21);
			this.ResumeLayout(false);

		}
	}
}
