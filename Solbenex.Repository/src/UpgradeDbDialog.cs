/*
 * Shows the progress of a database upgrade that reports from another thread, and lets the user ask
 * it to stop. Progress moves itself onto the UI thread, passes the cancel flag into the progress
 * object, and updates the message, bar and percentage. A positive total gives a filling bar; zero
 * or less gives a marquee and disables Cancel. Clicking Cancel only sets the flag, and closes the
 * form only when Failed is set.
 */
namespace Solbenex.Repository {
	using System;
	using System.Collections.Concurrent;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;
	
	using Solbenex.Components.Common;
	using Solbenex.PersistentMediaLibrary;

	
	public class UpgradeDbDialog : Form {
		bool cancelled;
		delegate void ProgressDelegate(PLProgress plProgress, string message, int index, int total);

		IContainer components;
		ProgressBar progressBar;
		Label label1;
		Label label2;
		Label percent;
		Label file;
		public Button cancel;
	
		public UpgradeDbDialog ()
		{
			InitializeComponent();	
			// Forces the handle so InvokeRequired and BeginInvoke work from the upgrade thread
			// before the form is shown.
			CreateHandle();
		}
		
		public bool Failed { get; set; }

		public void Progress(PLProgress plProgress, string message, int index, int total) {
			if (InvokeRequired) {
				// BeginInvoke queues the call without waiting, so plProgress.Cancel is set only
				// when that queued call later runs on the UI thread.
				BeginInvoke(new ProgressDelegate(Progress), new object[] { plProgress, message, index, total });
				return;
			}
		
			if (plProgress != null) {
				// The upgrade learns of a cancel request only through this flag, at its next
				// progress report.
				plProgress.Cancel = cancelled;
			}

			// A null or empty message keeps the previous text.
			if (!String.IsNullOrEmpty(message)) {
				file.Text = message;
			}
			
			if (total > 0) {
				cancel.Enabled = true;
				// Maximum is 1000, so index 3 of total 8 gives 375; reaching the end switches to
				// marquee.
				int v = Convert.ToInt32(((double)progressBar.Maximum * index) / total);
				if (v < progressBar.Maximum) {
					progressBar.Style = ProgressBarStyle.Continuous;
					progressBar.Value = v;
				} else {
					progressBar.Style = ProgressBarStyle.Marquee;
				}
			
				// Rounds to the nearest whole percent, so index 1 of total 3 shows 33%.
				percent.Text = String.Format(CultureInfo.CurrentCulture, "{0}%", Convert.ToInt32((100.0 * index) / total));
			} else {
				cancel.Enabled = false;
				progressBar.Style = ProgressBarStyle.Marquee;
				progressBar.Value = 0;
				percent.Text = String.Empty;
			}
			Invalidate();
		}
		
		void cancel_Click(object sender, EventArgs e)
		{
			cancelled = true;
			// Otherwise the upgrade must stop itself.
			if (Failed)
				this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(UpgradeDbDialog));
			progressBar = new ProgressBar();
			label1 = new Label();
			label2 = new Label();
			percent = new Label();
			file = new Label();
			cancel = new Button();
			SuspendLayout();
			// 
			// progressBar
			// 
			resources.ApplyResources(progressBar, "progressBar");
			progressBar.Maximum = 1000;
			progressBar.Name = "progressBar";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.ForeColor = Color.FromArgb(32, 32, 32);
			label1.Name = "label1";
			label1.UseMnemonic = false;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.BackColor = Color.Transparent;
			label2.ForeColor = Color.FromArgb(32, 32, 32);
			label2.Name = "label2";
			// 
			// percent
			// 
			resources.ApplyResources(percent, "percent");
			percent.Name = "percent";
			// 
			// file
			// 
			resources.ApplyResources(file, "file");
			file.AutoEllipsis = true;
			file.ForeColor = Color.FromArgb(32, 32, 32);
			file.Name = "file";
			// 
			// cancel
			// 
			resources.ApplyResources(cancel, "cancel");
			cancel.FlatAppearance.BorderColor = Color.FromArgb(1, 255, 255, 255);
			cancel.FlatAppearance.BorderSize = 0;
			cancel.FlatAppearance.MouseDownBackColor = Color.Transparent;
			cancel.FlatAppearance.MouseOverBackColor = Color.Transparent;
			cancel.Name = "cancel";
			cancel.UseVisualStyleBackColor = true;
			cancel.Click += new EventHandler(cancel_Click);
			// 
			// UpgradeDbDialog
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			ControlBox = false;
			Controls.Add(cancel);
			Controls.Add(file);
			Controls.Add(percent);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(progressBar);
			ForeColor = Color.FromArgb(32, 32, 32);
			Name = "UpgradeDbDialog";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
