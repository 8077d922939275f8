namespace LanviRo.Desktop.Controls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	
	public enum SlideshowMode { Playing, Paused }

	/// <summary>
	/// The view raises navigation events and the presenter answers with ShowImage or ExitSlideshow.
	/// </summary>
	public interface ISlideshowView
	{
		void ShowForm();
		void ShowImage(Image image);
        void ExitSlideshow();
        void ShowNavigationButtons(bool show);

		bool IsPlaying { get; set; }

		event EventHandler NextImage;
		event EventHandler Previous;
		event EventHandler PlayToggle;
		/// <summary>
		/// This event hides the KeyPress event inherited by any Control subclass that implements
		/// this interface.
		/// </summary>
		event KeyEventHandler KeyPress;

        event EventHandler SlideshowExited;
	}

	/// <summary>
	/// The slideshow window: a full-screen black form that shows one picture at a time, scaled to
	/// fit, with previous, play/pause, next and close buttons along the bottom. Keys are reported
	/// through KeyPress; closing the window raises SlideshowExited.
	/// </summary>
	public class Slideshow : Form, ISlideshowView
	{
		private readonly PictureBox pictureBox;
		private readonly FlowLayoutPanel navigationPanel;
		private readonly Button previousButton;
		private readonly Button playButton;
		private readonly Button nextButton;
		private readonly Button exitButton;
		private bool isPlaying = true;
		private bool exiting;

		public event EventHandler NextImage = delegate { };
		public event EventHandler Previous = delegate { };
		public event EventHandler PlayToggle = delegate { };
		public new event KeyEventHandler KeyPress = delegate { };
		public event EventHandler SlideshowExited = delegate { };

		public Slideshow()
		{
			Text = "Slideshow";
			BackColor = Color.Black;
			FormBorderStyle = FormBorderStyle.None;
			WindowState = FormWindowState.Maximized;
			KeyPreview = true;
			ShowInTaskbar = false;

			pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };

			previousButton = CreateButton("\u25C0");
			playButton = CreateButton(PlayButtonText);
			nextButton = CreateButton("\u25B6");
			exitButton = CreateButton("\u2715");
			previousButton.Click += (sender, e) => Previous(this, EventArgs.Empty);
			playButton.Click += (sender, e) => PlayToggle(this, EventArgs.Empty);
			nextButton.Click += (sender, e) => NextImage(this, EventArgs.Empty);
			exitButton.Click += (sender, e) => Close();

			navigationPanel = new FlowLayoutPanel
			{
				Dock = DockStyle.Bottom,
				Height = 40,
				FlowDirection = FlowDirection.LeftToRight,
				BackColor = Color.Black,
				Padding = new Padding(8, 4, 8, 4)
			};
			navigationPanel.Controls.AddRange(new Control[] { previousButton, playButton, nextButton, exitButton });

			Controls.Add(pictureBox);
			Controls.Add(navigationPanel);
		}

		private static Button CreateButton(string text)
		{
			return new Button
			{
				Text = text,
				Width = 48,
				Height = 30,
				FlatStyle = FlatStyle.Flat,
				ForeColor = Color.White,
				BackColor = Color.FromArgb(40, 40, 40),
				TabStop = false
			};
		}

		private string PlayButtonText
		{
			get { return isPlaying ? "\u275A\u275A" : "\u25B6\u25B6"; }
		}

		public bool IsPlaying
		{
			get { return isPlaying; }
			set
			{
				isPlaying = value;
				RunOnUiThread(() => playButton.Text = PlayButtonText);
			}
		}

		public void ShowForm()
		{
			Show();
			Activate();
		}

		/// <summary>
		/// The controller may call this from a timer thread; the picture is set before the call
		/// returns, since the controller disposes the previous one afterwards.
		/// </summary>
		public void ShowImage(Image image)
		{
			RunOnUiThread(() => pictureBox.Image = image);
		}

		/// <summary>
		/// Closes the window for the controller, which already knows, so SlideshowExited is not
		/// raised.
		/// </summary>
		public void ExitSlideshow()
		{
			RunOnUiThread(() =>
			{
				if (exiting)
					return;
				exiting = true;
				Close();
			});
		}

		public void ShowNavigationButtons(bool show)
		{
			previousButton.Visible = show;
			playButton.Visible = show;
			nextButton.Visible = show;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			KeyPress(this, e);
			base.OnKeyDown(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			pictureBox.Image = null;
			base.OnFormClosed(e);
			// Closed by the user: the controller is told, and its answering ExitSlideshow finds the
			// window already closing.
			if (!exiting)
			{
				exiting = true;
				SlideshowExited(this, EventArgs.Empty);
			}
		}

		private void RunOnUiThread(MethodInvoker action)
		{
			if (IsDisposed)
				return;
			if (InvokeRequired)
				Invoke(action);
			else
				action();
		}
	}
}
