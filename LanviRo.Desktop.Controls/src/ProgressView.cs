/*
 * Shows a progress bar with a cancel button and a rotating status message, and can switch to a
 * completion message before hiding itself. Callers set Minimum, Maximum and the messages, then
 * call Start; UpdateProgress moves the bar and HideControl ends the run. Each public method
 * re-posts itself to the UI thread when called from another thread. While running, progressTimer
 * swaps the message every 4 seconds. After a completed run, stopTimer hides the control 4 seconds
 * after the completion message appears.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Drawing;
using Infragistics.Win.UltraWinProgressBar;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using LanviRo.Desktop.Themes;

namespace LanviRo.Desktop.Controls
{
	/// <summary>
	/// User control displaying a progress view...
	/// </summary>
	public partial class ProgressView : UserControl, IProgressView
	{
		#region Private constants

		private const float CornerRadius = 6.0f;
		/// <summary>
		/// Replaced on every Start by StartMessageDisplay. The old timer is unhooked and disposed
		/// first so ticks never stack.
		/// </summary>
		private Timer progressTimer;
		private readonly Timer stopTimer = new Timer();
		private string[] progressMessages;
		/// <summary>
		/// Is not reset by Start, so a new run continues the rotation where the last one stopped.
		/// </summary>
		private int messageIndex = 0;
		private readonly Pen outlinePen = new Pen(Color.FromArgb(132, 132, 132));
		/// <summary>
		/// True only when the constructor swapped in the themed pen, so Dispose releases just that
		/// pen.
		/// </summary>
		private bool disposePen = false;
		/// <summary>
		/// Starts as an empty delegate, so the cancel click can invoke it without a null check when
		/// nobody has subscribed.
		/// </summary>
		private EventHandler cancelHandler = delegate { };

		private bool isBold = false;

		#endregion

		#region Constructors

		public ProgressView()
		{
			// Only Start copies Minimum and Maximum to the bar, so changing them during a run
			// takes effect at the next Start.
			Maximum = 100;
			InitializeComponent();

			stopTimer.Interval = 4000;
			stopTimer.Tick += stopTimer_Tick;

			// Stops before the theme lookup so the designer never queries ThemeManager.
			if (IsDesignMode())
			{
				return;
			}

			if (ThemeManager.Instance.GetBoolean("UsePinkProgressView") == true)
			{
				progressBar.Appearance.BackColor = Color.FromArgb(70, 70, 71);
  			progressBar.Appearance.BackColor2 = Color.FromArgb(73, 72, 72);
			  progressBar.Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.GlassBottomUp;

		    progressBar.FillAppearance.BackColor = Color.FromArgb(189, 106, 162);
		    progressBar.FillAppearance.BackColor2 = Color.FromArgb(229, 64, 151);
		    progressBar.FillAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.GlassBottomUp;

				outlinePen = new Pen(Color.FromArgb(72, 72, 73));
				disposePen = true;

				progressCompletedLabel.ForeColor = Color.Black;
				progressMessageLabel.ForeColor = Color.Black;
				bottomLabel.Appearance.ForeColor = Color.Black;
			}
		}

		private bool IsDesignMode()
		{
			// In the constructor the control has no site yet, so GetService finds no designer host
			// there and the LicenseManager check covers that case.
			return GetService(typeof(IDesignerHost)) != null || LicenseManager.UsageMode == LicenseUsageMode.Designtime;
		}

		#endregion

		#region Private methods

		private delegate void StartDelegate(int progress);

		private void StartMessageDisplay()
		{
			if (progressTimer != null)
			{
				progressTimer.Tick -= progressTimer_Tick;
				progressTimer.Stop();
				progressTimer.Dispose();
			}

			progressTimer = new Timer { Interval = 4000 };
			progressTimer.Tick += progressTimer_Tick;
			progressTimer.Start();
		}

		#endregion

		#region IProgressView Members and events

		public string ProgressCompletedMessage { get; set; }

		public event EventHandler Cancel
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { cancelHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { cancelHandler -= value; }
		}

		public int Minimum { get; set; }

		public int Maximum { get; set; }

		public bool Completed { get; set; }

		public void SetProgressMessages(string[] progrssMessages)
		{
			progressMessages = progrssMessages;
		}

		public string[] GetProgressMessages()
		{
			return progressMessages;
		}

		public bool IsBold
		{
			get
			{
				return isBold;
			}
			set
			{
				FontStyle fontStyle = value ? FontStyle.Bold : FontStyle.Regular;
				// Builds each font from the label's current font, keeping its family and size and
				// changing only the style.
				progressCompletedLabel.Font = new Font(progressCompletedLabel.Font, fontStyle);
				progressMessageLabel.Font = new Font(progressMessageLabel.Font, fontStyle);
				isBold = value;
			}
		}

		/// <summary>
		/// Starts the progress display.
		/// </summary>
		/// <param name="progress">The progress.</param>
		public void Start(int progress)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new StartDelegate(Start), new object[] { progress });
				return;
			}

			// Cancels a pending auto-hide from an earlier completed run, which would otherwise
			// hide the run just started.
			stopTimer.Stop();

			Completed = false;

			SuspendLayout();
			progressBar.Minimum = Minimum;
			progressBar.Maximum = Maximum;
			// An out-of-range start value sets the bar to 0 rather than clamping it. For example,
			// with a range of 0 to 100, Start(150) shows 0.
			if (progress >= Minimum && progress <= Maximum)
			{
				progressBar.Value = progress;
			}
			else
			{
				progressBar.Value = 0;
			}

			progressCompletedLabel.Visible = false;
			if (progressMessages != null && progressMessages.Length > 0)
			{
				// Shows the first message at once. The first tick, 4 seconds later, shows the
				// message at the current messageIndex.
				progressMessageLabel.Text = progressMessages[0];
			}

			Visible = true;
			Enabled = true;

			progressOutline.Visible = true;
			cancelProgress.Visible = true;
			cancelProgress.Enabled = true;
			progressMessageLabel.Visible = true;

			ResumeLayout();

			StartMessageDisplay();
		}

		/// <summary>
		/// Stop the progress display
		/// </summary>
		public void HideControl()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(HideControl));
				return;
			}

			ProgressWheel.HideProgressWheel(progressWheel);

			if (progressTimer != null)
			{
				progressTimer.Stop();
			}

			// if there is a "Progress Completed" message...

			if (Completed && !string.IsNullOrEmpty(ProgressCompletedMessage))
			{
				progressOutline.Visible = false;
				cancelProgress.Visible = false;
				progressMessageLabel.Visible = false;

				// Show the progress completed message...
				progressCompletedLabel.Text = ProgressCompletedMessage;
				progressCompletedLabel.Visible = true;
				// Repaints now so the completion text appears before stopTimer starts its 4-second
				// wait.
				Refresh();
				stopTimer.Start();
			}
			else
			{
				Visible = false;
			}
		}

		private delegate void UpdateProgressDelegate(int progress);

		/// <summary>
		/// Update the progress display
		/// </summary>
		/// <param name="progress">The progress.</param>
		public void UpdateProgress(int progress)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new UpdateProgressDelegate(UpdateProgress), new object[] { progress });
				return;
			}

			ProgressWheel.HideProgressWheel(progressWheel);

			// Clamps against the range Start copied to the bar. With 0 to 100, UpdateProgress(-5)
			// gives 0 and UpdateProgress(150) gives 100.
			progress = Math.Max(progressBar.Minimum, progress);
			progress = Math.Min(progressBar.Maximum, progress);
			progressBar.Value = progress;
		}

		#endregion

		#region UI Events and framework

		private void closeProgress_Click(object sender, EventArgs e)
		{
			cancelHandler(sender, e);
		}

		private void progressTimer_Tick(object sender, EventArgs e)
		{
			if (progressMessages != null && progressMessages.Length > 0)
			{
				// Handles a shorter array passed to SetProgressMessages mid-rotation. For example,
				// index 4 with a new 2-item array restarts at 0.
				if (messageIndex >= progressMessages.Length)
				{
					messageIndex = 0;
				}
				progressMessageLabel.Text = progressMessages[messageIndex];

				// With 3 messages the ticks show indexes 0, 1, 2, 0 and so on. The index wraps
				// right after the last message is shown.
				if (messageIndex == progressMessages.Length - 1)
				{
					messageIndex = 0;
				}
				else
				{
					messageIndex++;
				}
			}
		}

		private void stopTimer_Tick(object sender, EventArgs e)
		{
			// One-shot: the timer stops itself so it fires only once per completion message.
			stopTimer.Stop();
			Visible = false;
		}

		private void progressBar_Resize(object sender, EventArgs e)
		{
			// Clips the bar to the rounded outline with radius 6, so the square fill does not
			// spill past the corners. The path is disposed once the Region has been built from it.
			using (GraphicsPath path = ExtendedGraphics.MakeOuterStrokePath(progressBar.ClientRectangle, CornerRadius))
			{
				progressBar.Region = new Region(path);
			}
			Refresh();
		}

		private void progressBar_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			ExtendedGraphics.DrawOuterStroke(e.Graphics, progressBar.ClientRectangle, outlinePen, CornerRadius);
		}

		private void progressOutline_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			ExtendedGraphics.DrawOuterStroke(e.Graphics, progressOutline.ClientRectangle, outlinePen, CornerRadius);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// The themed pen is released only inside this branch, which runs when the designer
			// container was created.
			if (disposing && (components != null))
			{
				components.Dispose();
				if (disposePen)
				{
					outlinePen.Dispose();
					disposePen = false;
				}
			}
			if (disposing && progressTimer != null)
			{
				progressTimer.Tick -= progressTimer_Tick;
				progressTimer.Stop();
				progressTimer.Dispose();
				progressTimer = null;
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
