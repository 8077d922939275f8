/*
 * Modeless progress window showing a status line and a spinning wheel, which reports cancel
 * requests to its owner through the Cancel event. SetProgressText may be called from any thread.
 * Both the Cancel button and any close attempt raise Cancel. The close itself is refused, and the
 * button is disabled after its first click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
	public class AsyncExecutorProgressView : DTDialogBase, IAsyncExecutorProgressView
	{
		delegate void SetProgressTextDelegate (string text);
		public event EventHandler Cancel = delegate {};
		
		public AsyncExecutorProgressView ()
		{
			InitializeComponent ();
		}
		
		/// <summary>
		/// Modeless, so the caller keeps running while the window is shown.
		/// </summary>
		public void Show ()
		{
			ShowModeless ();
		}
		
		/// <summary>
		/// Uses Invoke rather than BeginInvoke, so a worker thread waits until the label is
		/// updated. The marshalled call re-enters this method on the UI thread.
		/// </summary>
		public void SetProgressText (string text)
		{
			if (InvokeRequired) {
				Invoke (new SetProgressTextDelegate (SetProgressText), new object[] { text });
			} else {
				progressText.Text = text;
			}
		}
		
		void cancel_Click (object sender, EventArgs e)
		{
			Cancel (this, EventArgs.Empty);
			cancel.Enabled = false;
		}
		
		/// <summary>
		/// Every close that reaches this override is refused. Each attempt raises Cancel again,
		/// since only the button is disabled and closing is not.
		/// </summary>
		public override void OnClosing (CancelEventArgs e, bool dialogResult)
		{
			e.Cancel = true;
			Cancel (this, EventArgs.Empty);
			cancel.Enabled = false;
		}
		
		/// <summary>
		/// The designer leaves the wheel hidden; it starts only once the view has loaded.
		/// </summary>
		private void AsyncExecutorProgressView_Load (object sender, EventArgs e)
		{
			ProgressWheel.ShowProgressWheel (progressWheel);
		}

		#region Designer

		private IContainer components;
		private Button cancel;
		private Label progressText;
		private ProgressWheel progressWheel;

		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			cancel = new Button ();
			progressText = new Label ();
			progressWheel = new ProgressWheel ();
			SuspendLayout ();
			// cancel
			cancel.Location = new Point (445, 13);
			cancel.Name = "cancel";
			cancel.Size = new Size (75, 23);
			cancel.TabIndex = 0;
			cancel.Text = "Cancel";
			cancel.UseVisualStyleBackColor = true;
			cancel.Click += cancel_Click;
			// progressText
			progressText.AutoEllipsis = true;
			progressText.Location = new Point (13, 18);
			progressText.Name = "progressText";
			progressText.Size = new Size (385, 13);
			progressText.TabIndex = 1;
			// progressWheel
			progressWheel.CustomColor = Color.Empty;
			progressWheel.Location = new Point (404, 9);
			progressWheel.Name = "progressWheel";
			progressWheel.Size = new Size (35, 33);
			progressWheel.TabIndex = 2;
			progressWheel.Visible = false;
			// AsyncExecutorProgressView
			AutoScaleDimensions = new SizeF (6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add (progressWheel);
			Controls.Add (progressText);
			Controls.Add (cancel);
			Name = "AsyncExecutorProgressView";
			Size = new Size (538, 64);
			Load += AsyncExecutorProgressView_Load;
			ResumeLayout (false);
		}

		#endregion
	}
}
