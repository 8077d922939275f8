/*
 * Hosts a video surface in a user control with a header (Back button and caption), an error label
 * and a progress wheel, and re-exposes playback, volume, full-screen and keyboard events to
 * subscribers through IVideoView. Most public methods marshal themselves onto the UI thread with
 * BeginInvoke, so they can be called from any thread. Full screen works by moving videoPane into a
 * borderless, screen-sized form and back again. IsFullScreen reads that state only from whether
 * fullScreenForm is set. Keystrokes seen by that form are forwarded to this view's keyboard
 * subscribers, and the pane losing focus drops out of full screen.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Forms.Properties;
using System.ComponentModel;
using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;
using Ninject.Core;


namespace LanviRo.Desktop.Views
{
	public class VideoView : UserControl, IVideoView
	{
		#region Constructor

		/// <summary>
		/// Each event backing field starts as an empty delegate so it can be invoked without a null
		/// check, even after every subscriber has removed itself.
		/// </summary>
		private EventHandler playPause = delegate { };
		private EventHandler<RelativeTimeEventArgs> rewind = delegate { };
		private EventHandler<RelativeTimeEventArgs> fastForward = delegate { };
		private EventHandler sendItems = delegate { };
		private EventHandler<PublishMediaItemsEventArgs> publishMediaItems = delegate { };
		private EventHandler<ClosedEventArgs> closed = delegate { };
		private EventHandler<FullScreenEventArgs> fullScreen = delegate { };
		private EventHandler increaseVolume = delegate { };
		private EventHandler decreaseVolume = delegate { };
		private EventHandler toggleMute = delegate { };
		/// <summary>
		/// Keyboard handlers return whether the key was consumed; the default returns false, and
		/// with several subscribers the multicast call yields the last handler's result.
		/// </summary>
		private KeyDownHandler keyboardKeyDown = (KeyboardEvent d) => false;
		private KeyDownHandler keyboardKeyUp = (KeyboardEvent d) => false;

		public event EventHandler PlayPause
		{
			add { playPause += value; }
			remove { playPause -= value; }
		}

		public event EventHandler<RelativeTimeEventArgs> Rewind
		{
			add { rewind += value; }
			remove { rewind -= value; }
		}

		public event EventHandler<RelativeTimeEventArgs> FastForward
		{
			add { fastForward += value; }
			remove { fastForward -= value; }
		}

		public event EventHandler SendItems
		{
			add { sendItems += value; }
			remove { sendItems -= value; }
		}

		public event EventHandler<PublishMediaItemsEventArgs> PublishMediaItems
		{
			add { publishMediaItems += value; }
			remove { publishMediaItems -= value; }
		}

		public event EventHandler<ClosedEventArgs> Closed
		{
			add { closed += value; }
			remove { closed -= value; }
		}

		public event EventHandler<FullScreenEventArgs> FullScreen
		{
			add { fullScreen += value; }
			remove { fullScreen -= value; }
		}

		public event EventHandler IncreaseVolume
		{
			add { increaseVolume += value; }
			remove { increaseVolume -= value; }
		}

		public event EventHandler DecreaseVolume
		{
			add { decreaseVolume += value; }
			remove { decreaseVolume -= value; }
		}

		public event EventHandler ToggleMute
		{
			add { toggleMute += value; }
			remove { toggleMute -= value; }
		}

		/// <summary>
		/// Marked for Ninject, which can build the view through this parameterless constructor.
		/// </summary>
		[Inject]
		public VideoView()
		{
			InitializeComponent();

			videoPane.Focus();

			// force the handle to be created since video pane has WS_POPUP style.
			IntPtr forceHandle = this.Handle;
			// Reading Handle forces each window to be created now; without a handle InvokeRequired
			// reports false and BeginInvoke throws, so cross-thread calls arriving before the view
			// is shown would fail.
			forceHandle = this.progressWheel.Handle;
			forceHandle = this.videoPane.Handle;

			this.Visible = false; // start hidden
			// Clicks on the view itself also route focus to videoPane.
			Click += panel_Click;
		}

		#endregion

		#region Properties

		public IWndProcMessageRelay VideoControl
		{
			get
			{
				return videoPane;
			}
		}


		public string VideoName
		{
			get
			{
				return videoNameCaption.Text;
			}
		}

		/// <summary>
		/// Off the UI thread this queues itself with BeginInvoke and returns before the caption has
		/// changed.
		/// </summary>
		public void SetVideoName(string value)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SetVideoNameHandler(SetVideoName), new object[] { value });
			}
			else
			{
				videoNameCaption.Text = value;
			}
		}

		private delegate void SetVideoNameHandler(string value);

		/// <summary>
		/// fullScreenForm is set on entering full screen and cleared on leaving it.
		/// </summary>
		public bool IsFullScreen
		{
			get
			{
				return fullScreenForm != null;
			}
		}

		public bool PlayerCanSetFullScreen { get; set; }

		/// <summary>
		/// Marshals like SetVideoName; the label sits docked at the bottom of the video pane and
		/// starts hidden.
		/// </summary>
		public void ShowErrorMessage(string text)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ShowErrorMessageDelegate(ShowErrorMessage), new object[] { text });
			}
			else
			{
				errorMessage.Text = text;
				errorMessage.Visible = true;
			} 
		}

		public void HideErrorMessage()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(HideErrorMessage));
			}
			else
			{
				errorMessage.Visible = false;
			} 
		}

		private delegate void ShowErrorMessageDelegate(string text);

		/// <summary>
		/// Picks the pause images while playing and the play images in any other state.
		/// </summary>
		public void ChangePlayPauseImage(PlayState playState)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ChangePlayPauseImageDelegate(ChangePlayPauseImage), new object[] { playState });
			}
			else
			{
				Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
				appearance.BackColor = Color.Transparent;

				appearance.Image = playState == PlayState.Playing ? Resources.mediaplayer_pausebutton : Resources.mediaplayer_playbutton;
				appearance.ImageBackgroundStretchMargins = new Infragistics.Win.ImageBackgroundStretchMargins(12, 3, 12, 0);
				appearance.ImageHAlign = Infragistics.Win.HAlign.Center;
				appearance.ImageVAlign = Infragistics.Win.VAlign.Middle;

				Infragistics.Win.Appearance recessedAppearance = new Infragistics.Win.Appearance();
				recessedAppearance.Image = playState == PlayState.Playing ? Resources.mediaplayer_pausebutton_recessed : Resources.mediaplayer_playbutton_recessed;
			}
		}

		private delegate void ChangePlayPauseImageDelegate(PlayState playState);

		/// <summary>
		/// PerformLayout runs first so the synchronous Refresh paints controls at their new
		/// positions.
		/// </summary>
		public void RefreshView()
		{
			PerformLayout();
			Refresh();
		}

		/// <summary>
		/// Flips the current state, raises FullScreen with the state after the change, and returns
		/// focus to the pane so keys keep arriving.
		/// </summary>
		public void ToggleFullScreenMode()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new MethodInvoker(ToggleFullScreenMode));
			}
			else
			{
				ChangeFullscreenMode(!IsFullScreen);
				fullScreen(this, new FullScreenEventArgs(IsFullScreen));
				videoPane.Focus();
			}
		}

		/// <summary>
		/// Returns at once when already in the requested state, so a repeated call, such as from
		/// the lost-focus handler, neither rebuilds the form nor raises FullScreen again.
		/// </summary>
		public void SetFullScreen(bool enable) 
		{
			if ((IsFullScreen && enable) || (!IsFullScreen && !enable))
			{
				return;
			}

			if (this.InvokeRequired)
			{
				this.BeginInvoke(new MethodDelegate1<bool>(SetFullScreen), enable);
			}
			else
			{
				ChangeFullscreenMode(enable);
				fullScreen(this, new FullScreenEventArgs(IsFullScreen));
				videoPane.Focus();
			}
		}

		/// <summary>
		/// Bounds and parent of videoPane from before entering full screen, put back on exit.
		/// </summary>
		private Rectangle saveBounds;
		private Control saveParent;
		private FullScreenForm fullScreenForm;

		private void ChangeFullscreenMode(bool fullscreen)
		{
			if (fullscreen)
			{
				// Saved before reparenting; read afterwards, Parent would already be the
				// full-screen form.
				saveBounds = this.videoPane.Bounds;
				saveParent = this.videoPane.Parent;

				// Screen.GetBounds picks the screen holding the largest part of the pane, so full
				// screen opens on the monitor the video is on.
				Rectangle bounds = Screen.GetBounds(this.videoPane);
				fullScreenForm = CreateFullScreenForm(bounds);

				// Reparenting before Show puts the pane in the form when it first appears; Dock
				// Fill below then stretches it over the whole screen.
				videoPane.Parent = fullScreenForm;
				fullScreenForm.Show();

				fullScreenForm.KeyboardKeyDown += FullScreenFormKeyDown;
				fullScreenForm.KeyboardKeyUp += FullScreenFormKeyUp;

				videoPane.Dock = DockStyle.Fill;
				// Any loss of focus by the pane, such as switching to another window, leaves full
				// screen through SetFullScreen(false).
				videoPane.LostFocus += FullScreenFormLostFocus;
			}
			else
			{
				videoPane.Parent = saveParent;
				videoPane.BringToFront();
				// Bounds are restored after the parent change so the pane returns to its old place
				// in the original container.
				videoPane.Bounds = saveBounds;
				if (fullScreenForm != null)
				{
					// The VLC video panel doesn't get garbage collected (probably because ActiveMovie maintains a reference to it), 
					// so we need to dispose it manually, else we end up creating a Direct X window for each subsequently launched full screen video.
					fullScreenForm.Close();
				}
				// Clearing the reference is what makes IsFullScreen false again.
				fullScreenForm = null;
			}
		}

		/// <summary>
		/// Borderless host used during full screen; it raises its own keyboard events, which the
		/// view subscribes to when it creates the form.
		/// </summary>
		class FullScreenForm : Form
		{
			protected override bool ProcessKeyPreview(ref Message m)
			{
				var retVal = false;
				// WParam carries the virtual key code; the current modifier state is OR-ed in so
				// combinations reach handlers as one Keys value.
				var keyArgs = new KeyEventArgs((Keys)(int)m.WParam | Control.ModifierKeys);
				if ((m.Msg == WM_KEYDOWN) || (m.Msg == WM_SYSKEYDOWN))
				{
					retVal = keyboardKeyDown(CommonControlsFunctions.TranslateKeyboardEvent(keyArgs));
				}
				else if ((m.Msg == WM_KEYUP) || (m.Msg == WM_SYSKEYUP))
				{
					retVal = keyboardKeyUp(CommonControlsFunctions.TranslateKeyboardEvent(keyArgs));
				}

				// True means a handler consumed the key; messages other than the four key messages
				// return false.
				return retVal;
			}

			const int WM_KEYDOWN = 0x100;
			const int WM_KEYUP = 0x101;
			const int WM_SYSKEYDOWN = 0x104;
			const int WM_SYSKEYUP = 0x105;

			private KeyDownHandler keyboardKeyDown = (KeyboardEvent d) => false;
			private KeyDownHandler keyboardKeyUp = (KeyboardEvent d) => false;

			public event KeyDownHandler KeyboardKeyDown
			{
				add { keyboardKeyDown += value; }
				remove { keyboardKeyDown -= value; }
			}

			public event KeyDownHandler KeyboardKeyUp
			{
				add { keyboardKeyUp += value; }
				remove { keyboardKeyUp -= value; }
			}
		}

		/// <summary>
		/// Black, borderless, kept out of the taskbar and placed manually at the given screen
		/// bounds; KeyPreview lets the form see keys before the focused pane.
		/// </summary>
		private FullScreenForm CreateFullScreenForm(Rectangle fullScreenBounds)
		{
			var newForm = new FullScreenForm();

			newForm.BackColor = Color.Black;
			newForm.FormBorderStyle = FormBorderStyle.None;
			newForm.ShowInTaskbar = false;
			newForm.KeyPreview = true;
			newForm.Name = "FullScreenForm";
			newForm.Bounds = fullScreenBounds;
			newForm.StartPosition = FormStartPosition.Manual;
			newForm.Click += panel_Click;

			return newForm;
		}

		void FullScreenFormLostFocus(object sender, EventArgs e)
		{
			SetFullScreen(false);
		}

		/// <summary>
		/// Passes full-screen keys to the view's own subscribers so the same shortcuts work in both
		/// modes.
		/// </summary>
		bool FullScreenFormKeyDown(KeyboardEvent keyboardEvent)
		{
			return keyboardKeyDown(keyboardEvent);
		}

		bool FullScreenFormKeyUp(KeyboardEvent keyboardEvent)
		{
			return keyboardKeyUp(keyboardEvent);
		}

		#endregion

		#region Painting

		private void headerPane_Paint(object sender, PaintEventArgs e)
		{
			CommonItemsPaint.PaintHeaderPane(e.Graphics, headerPane, false);
		}

		#endregion

		#region Controls layout

		/// <summary>
		/// When called off the pane's thread, reruns itself there through BeginInvoke with the same
		/// arguments.
		/// </summary>
		private void VideoView_Layout(object sender, LayoutEventArgs e)
		{
			if (videoPane.InvokeRequired)
			{
				videoPane.BeginInvoke(new MethodDelegate2<object,LayoutEventArgs>(VideoView_Layout), sender, e);
			}
			else
			{
                // Sometimes when we change tabs, the focus is set to an arbitrary control of the tab (we have the audio list view focused in one of the
                // previous tabs), which means that we don't receive some keyboard events, set the focus to the video control
                videoPane.Focus();
			}
		}

		/// <summary>
		/// The wheel is recentred before layout so it follows the pane's new size.
		/// </summary>
		void videoViewer_Resize(object sender, EventArgs e)
		{
			PositionProgressWheel();
			PerformLayout();
		}

		#endregion

		private void VideoView_VisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
			{
				// set the keyboard focus on the videoview control,
				// but activate the underlying videoframe (captured by TransparentHook) to become active application
				videoPane.Focus();
				videoPane.Select();
			}
		}



		/// <summary>
		/// Three cases: hosted in a form and windowed, the form's active control becomes the pane;
		/// in full screen, the full-screen form's active control does; with no form and windowed,
		/// the pane is selected and focused directly.
		/// </summary>
		private void panel_Click(object sender, EventArgs e)
		{
			// activate the root form
			var form = this.FindForm();
			if (form != null && !IsFullScreen)
			{
				form.ActiveControl = videoPane;
			}
			else
			{
				if (IsFullScreen)
				{
					fullScreenForm.ActiveControl = videoPane;
				}
				else
				{
				    videoPane.Select();
                    videoPane.Focus();
				}
			}
		}



		/// <summary>
		/// The same keys also arrive from the full-screen form through FullScreenFormKeyDown and
		/// FullScreenFormKeyUp.
		/// </summary>
		public event KeyDownHandler KeyboardKeyDown
		{
			add { keyboardKeyDown += value; }
			remove 
			{ 
				keyboardKeyDown -= value;
			}
		}

		public event KeyDownHandler KeyboardKeyUp
		{
			add { keyboardKeyUp += value; }
			remove
			{ 
				keyboardKeyUp -= value;
			}
		}

		public bool IsVisible
		{
			get { return this.Visible; }
		}

		/// <summary>
		/// userInitiated is true when raised from the Back button.
		/// </summary>
		private void SendClosedNotification(bool userInitiated)
		{
			closed(this, new ClosedEventArgs(userInitiated));
		}

		/// <summary>
		/// Centres the wheel on the pane with integer division: a 100x100 wheel on a 1033x513 pane
		/// gets x = 516 - 50 = 466 and y = 256 - 50 = 206. A wheel that is not visible is left
		/// where it is.
		/// </summary>
		private void PositionProgressWheel()
		{
			if (progressWheel.Visible)
			{
				int x = (progressWheel.Size.Width / 2);
				int y = (progressWheel.Size.Height / 2);
				progressWheel.Location = new Point((videoPane.Width / 2) - x, (videoPane.Height / 2) - y);
			}
		}

		/// <summary>
		/// Positioning runs after ShowProgressWheel, since PositionProgressWheel only moves a
		/// visible wheel.
		/// </summary>
		public void ShowProgress()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(ShowProgress));
			}
			else
			{
				ProgressWheel.ShowProgressWheel(progressWheel);
				progressWheel.BringToFront();
				PositionProgressWheel();
			}
		}

		public void HideProgress()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(HideProgress));
			}
			else
			{
				ProgressWheel.HideProgressWheel(progressWheel);
			}
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			// just close the view, and give player the option of continuing playback
			SendClosedNotification(true);
		}

		/// <summary>
		/// components owns the tooltip; child controls are disposed by the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the control tree: header docked at the top with the Back button and caption,
		/// video pane filling the rest and holding the bottom panel, error label and progress
		/// wheel. Click, paint, layout, resize and visibility handlers are wired here.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.videoPane = new LanviRo.Desktop.Controls.VideoPane();
            this.panel1 = new System.Windows.Forms.Panel();
            this.errorMessage = new System.Windows.Forms.Label();
            this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
            this.headerPane = new LanviRo.Desktop.Controls.ExtendedTableLayoutPanel();
            this.btnBack = new LanviRo.Desktop.Controls.ExtendedButton();
            this.videoNameCaption = new System.Windows.Forms.Label();
            this.videoPane.SuspendLayout();
            this.headerPane.SuspendLayout();
            this.SuspendLayout();
            // 
            // videoPane
            // 
            this.videoPane.BackColor = System.Drawing.Color.Black;
            this.videoPane.Controls.Add(this.panel1);
            this.videoPane.Controls.Add(this.errorMessage);
            this.videoPane.Controls.Add(this.progressWheel);
            this.videoPane.Dock = System.Windows.Forms.DockStyle.Fill;
            this.videoPane.Location = new System.Drawing.Point(0, 40);
            this.videoPane.Margin = new System.Windows.Forms.Padding(0);
            this.videoPane.Name = "videoPane";
            this.videoPane.Size = new System.Drawing.Size(1033, 513);
            this.videoPane.TabIndex = 15;
            this.videoPane.Click += new System.EventHandler(this.panel_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 445);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1033, 22);
            this.panel1.TabIndex = 3;
            // 
            // errorMessage
            // 
            this.errorMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.errorMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.errorMessage.ForeColor = System.Drawing.Color.DimGray;
            this.errorMessage.Location = new System.Drawing.Point(0, 467);
            this.errorMessage.Name = "errorMessage";
            this.errorMessage.Size = new System.Drawing.Size(1033, 46);
            this.errorMessage.TabIndex = 1;
            this.errorMessage.Text = "label1";
            this.errorMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.errorMessage.Visible = false;
            // 
            // progressWheel
            // 
            this.progressWheel.CustomColor = System.Drawing.Color.Empty;
            this.progressWheel.Grayscale = true;
            this.progressWheel.Location = new System.Drawing.Point(433, 133);
            this.progressWheel.Name = "progressWheel";
            this.progressWheel.Size = new System.Drawing.Size(100, 100);
            this.progressWheel.TabIndex = 0;
            this.progressWheel.Visible = false;
            // 
            // headerPane
            // 
            this.headerPane.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(174)))), ((int)(((byte)(174)))));
            this.headerPane.ColumnCount = 2;
            this.headerPane.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.headerPane.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.headerPane.Controls.Add(this.btnBack, 0, 0);
            this.headerPane.Controls.Add(this.videoNameCaption, 1, 0);
            this.headerPane.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPane.Location = new System.Drawing.Point(0, 0);
            this.headerPane.Margin = new System.Windows.Forms.Padding(0);
            this.headerPane.Name = "headerPane";
            this.headerPane.RowCount = 1;
            this.headerPane.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.headerPane.Size = new System.Drawing.Size(1033, 40);
            this.headerPane.TabIndex = 12;
            this.headerPane.Paint += new System.Windows.Forms.PaintEventHandler(this.headerPane_Paint);
            this.headerPane.Click += new System.EventHandler(this.panel_Click);
            // 
            // btnBack
            // 
            this.btnBack.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnBack.AutoSize = true;
            this.btnBack.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnBack.BackColor = System.Drawing.Color.Transparent;
            this.btnBack.BackColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.btnBack.BackColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.btnBack.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.btnBack.ButtonType = LanviRo.Desktop.Controls.ButtonType.Back;
            this.btnBack.CornerRadius = 3F;
            this.btnBack.DisabledImage = null;
            this.btnBack.EmbossedText = true;
            this.btnBack.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.btnBack.FlatAppearance.BorderSize = 0;
            this.btnBack.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnBack.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnBack.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(66)))), ((int)(((byte)(66)))));
            this.btnBack.Image = null;
            this.btnBack.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnBack.Location = new System.Drawing.Point(10, 7);
            this.btnBack.Margin = new System.Windows.Forms.Padding(10, 0, 30, 0);
            this.btnBack.Name = "btnBack";
            this.btnBack.Padding = new System.Windows.Forms.Padding(0, 0, 20, 0);
            this.btnBack.Size = new System.Drawing.Size(69, 26);
            this.btnBack.SquareLeft = false;
            this.btnBack.SquareRight = false;
            this.btnBack.TabIndex = 12;
            this.btnBack.Text = "Back";
            this.btnBack.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnBack.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // videoNameCaption
            // 
            this.videoNameCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.videoNameCaption.AutoEllipsis = true;
            this.videoNameCaption.BackColor = System.Drawing.Color.Transparent;
            this.videoNameCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.videoNameCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(79)))), ((int)(((byte)(79)))));
            this.videoNameCaption.Location = new System.Drawing.Point(112, 9);
            this.videoNameCaption.Name = "videoNameCaption";
            this.videoNameCaption.Size = new System.Drawing.Size(918, 21);
            this.videoNameCaption.TabIndex = 10;
            this.videoNameCaption.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // VideoView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.videoPane);
            this.Controls.Add(this.headerPane);
            this.DoubleBuffered = true;
            this.Name = "VideoView";
            this.Size = new System.Drawing.Size(1033, 553);
            this.VisibleChanged += new System.EventHandler(this.VideoView_VisibleChanged);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.VideoView_Layout);
            this.Resize += new System.EventHandler(this.videoViewer_Resize);
            this.videoPane.ResumeLayout(false);
            this.headerPane.ResumeLayout(false);
            this.headerPane.PerformLayout();
            this.ResumeLayout(false);

		}

        private VideoPane videoPane;
		private System.ComponentModel.IContainer components;
		private ExtendedTableLayoutPanel headerPane;
		private Label videoNameCaption;
		private ProgressWheel progressWheel;
		private Label errorMessage;
		internal ExtendedButton btnBack;
		private Panel panel1;
		private ToolTip toolTip;
	}
}
