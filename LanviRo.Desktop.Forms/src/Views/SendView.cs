/*
 * Runs the send-media dialog: it collects recipients, a subject and a set of media thumbnails, and
 * hands user actions to a presenter through ISendView events. Drag and drop events from the
 * thumbnail viewer are passed on unchanged, while its key events are filtered. The Send button and
 * the form's Alt+S or Ctrl+Enter handler both end in sendButton_Click. Each subject edit rebuilds
 * the window title through WindowTitle. The presenter calls back through the explicit ISendView
 * members to add or remove media, show messages and move focus. On closing, the viewer handlers
 * are detached and the viewer is disposed before CloseFriendSelector is raised.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using LanviRo.Desktop.Classes;
using Solbenex.Repository;
using Infragistics.Win.Misc;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Controls;
using LanviRo.Model.Interfaces;
using Infragistics.Win;
using LanviRo.Desktop.Themes;

namespace LanviRo.Desktop.Views
{
	/// <summary>
	/// Dialog view for sending media: it forwards thumbnail-viewer events to the presenter and
	/// keeps the title in step with the subject.
	/// </summary>
	public sealed class SendView : DTDialogBase, ISendView 
	{
		#region Constructor

		public SendView()
		{
			// InitString reads descriptionTextEditor and RegisterEvents hooks thumbnailViewer, so
			// both must run after InitializeComponent creates them.
			InitializeComponent();
			InitString();
			RegisterEvents();
			UpdateControlsSize();
			// Runs after InitializeComponent, so it overrides the designer's HideProgressIcon =
			// false.
			thumbnailViewer.HideProgressIcon = true;
			thumbnailViewer.SetSortingOnMediaType();
			// Wired here, not in InitializeComponent, so ChooseButtonMouseDown fires on press,
			// while selectFriendButton_Click handles the later Click.
			selectFriendButton.MouseDown += new MouseEventHandler(selectFriendButton_MouseDown);
			toTextEditor.KeyDown +=new KeyEventHandler(CommonDesktopFunctions.OnKeyDownReplaceCommaWithSemicolon);
			
			CanMinimize = true;
			AllowResize = true;
			SaveState = true;
			IsOwned = false;
		}

		private void selectFriendButton_MouseDown(object sender, MouseEventArgs e)
		{
			// Handlers receive a null sender and null event args, not the button.
			if (ChooseButtonMouseDown != null)
				ChooseButtonMouseDown(null, null);
		}

		#endregion

		#region ISendView Members

		/// <summary>
		/// Every event starts with an empty delegate, so it can be raised without a null check.
		/// </summary>
		public event EventHandler Send = delegate { };
		public event DragEventHandler DragEnterView = delegate { };
		public event DragEventHandler DragOverView = delegate { };
		public event DragEventHandler DragDropView = delegate { };
		public event ItemDragEventHandler ItemDragView = delegate { };
		public event KeyEventHandler KeyDownView = delegate { };

		/// <summary>
		/// Reachable only through ISendView. It is raised on Click, after ChooseButtonMouseDown has
		/// already fired on mouse down.
		/// </summary>
		event EventHandler ISendView.SelectFriend
		{
			add { selectFriend += value; }
			remove { selectFriend -= value; }
		}
		
		/// <summary>
		/// Private backing event for the explicit ISendView.SelectFriend accessors;
		/// selectFriendButton_Click is the only place that raises it.
		/// </summary>
		private event EventHandler selectFriend = delegate { };

		public event EventHandler CloseFriendSelector = delegate { };
		public event EventHandler ChooseButtonMouseDown = delegate { };

		#endregion

		#region Private Methods

		/// <summary>
		/// Attaches the five forwarding handlers. UnRegisterEvents must detach the same set, or the
		/// presenter keeps receiving events from the viewer.
		/// </summary>
		private void RegisterEvents()
		{
			thumbnailViewer.DragEnterMedia += OnDragEnter;
			thumbnailViewer.DragOverMedia += OnDragOver;
			thumbnailViewer.DragDropMedia += OnDragDrop;
			thumbnailViewer.ItemDragMedia += OnItemDrag;
			thumbnailViewer.KeyDownMedia += OnKeyDown;
		}

		private void UpdateControlsSize()
		{
			thumbnailViewer.TileImageListSize(new Size(115, 115));
		}

		/// <summary>
		/// The null check lets this run even if the viewer field was never assigned.
		/// </summary>
		private void UnRegisterEvents()
		{
			if (thumbnailViewer != null)
			{
				thumbnailViewer.DragEnterMedia -= OnDragEnter;
				thumbnailViewer.DragOverMedia -= OnDragOver;
				thumbnailViewer.DragDropMedia -= OnDragDrop;
				thumbnailViewer.ItemDragMedia -= OnItemDrag;
				thumbnailViewer.KeyDownMedia -= OnKeyDown;
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Example: the text ' "x"; y ' reads back as 'x; y'.
		/// </summary>
		public string SendTo
		{
			get
			{
				// Strips every double quote, not just surrounding ones. The setter stores the text
				// unchanged.
				return toTextEditor.Text.Trim().Replace("\"", "");
			}
			set { toTextEditor.Text = value; }
		}

		/// <summary>
		/// InitializeComponent sets PromptText to an empty string, so while it keeps that value a
		/// blank subject still reads back as empty.
		/// </summary>
		public string Subject
		{
			get
			{
				// A blank or whitespace-only subject returns the prompt text instead of an empty
				// string.
				return !string.IsNullOrEmpty(descriptionTextEditor.Text.Trim()) ? descriptionTextEditor.Text.Trim()
																															 : descriptionTextEditor.PromptText;
			}
			set { descriptionTextEditor.Text = value; }
		}

		public string NoMediaWarningMessage
		{
			get { return thumbnailViewer.NoMediaWarningText; }
			set { thumbnailViewer.NoMediaWarningText = value; }
		}

		/// <summary>
		/// Only the selected items; MediaItems returns the full list.
		/// </summary>
		public IList<IMedia> SelectedMediaItems
		{
			get { return thumbnailViewer.SelectedMedia(); }
		}

		public int SelectedMediaItemsCount
		{
			get
			{
				return thumbnailViewer.SelectedMediaCount;
			}
		}

		/// <summary>
		/// If the resources give the editor no text, this sets defaultCaption as the title.
		/// </summary>
		private void InitString()
		{
			Title = WindowTitle;
		}

		/// <summary>
		/// The empty check is on the raw text, so whitespace counts as content. Example: the text "
		/// " has the single non-empty line "  ", giving "   - " plus the caption.
		/// </summary>
		private string WindowTitle
		{
			get
			{
				if (string.IsNullOrEmpty(descriptionTextEditor.Text))
					return defaultCaption;

				var firstLine = descriptionTextEditor.Text;
				// Uses the first non-empty line; a whitespace-only line counts. For "\r\nTrip",
				// the title is "Trip - " plus the caption. If every line is empty, the whole text
				// is used.
				foreach (var line in descriptionTextEditor.Lines)
				{
					if (!string.IsNullOrEmpty(line))
					{
						firstLine = line;
						break;
					}
				}

				// The caption is looked up on each call, unlike defaultCaption, and formatted
				// without an explicit culture.
				return string.Format("{0} - {1}", firstLine,
														 ThemeManager.Instance.GetString("lanviRoCaption"));
			}
		}

		/// <summary>
		/// Built once, at type initialization, with the culture and theme current then.
		/// </summary>
		private static readonly string defaultCaption = string.Format(CultureInfo.CurrentCulture,
																															"{0} - {1}",
																															Resources.SendMediaToFriend,
																															ThemeManager.Instance.GetString("lanviRoCaption"));

		#endregion

		#region Event Handlers

		/// <summary>
		/// The sender is this view, not the button, for clicks and for the keyboard shortcut alike.
		/// </summary>
		private void sendButton_Click(object sender, EventArgs e)
		{
			Send(this, EventArgs.Empty);
		}

		/// <summary>
		/// The same DragEventArgs object goes to the presenter, so an Effect it sets is the one the
		/// viewer sees.
		/// </summary>
		private void OnDragDrop(object sender, DragEventArgs e)
		{
			DragDropView(sender, e);
		}

		private void OnDragEnter(object sender, DragEventArgs e)
		{
			DragEnterView(sender, e);
		}

		private void OnDragOver(object sender, DragEventArgs e)
		{
			DragOverView(sender, e);
		}

		private void OnItemDrag(object sender, ItemDragEventArgs e)
		{
			ItemDragView(sender, e);
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Only Delete and Backspace reach the presenter; other viewer keys are dropped.
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
				KeyDownView(sender, e);
		}

		/// <summary>
		/// The click handler is called directly, not through the button, so the shortcut raises
		/// Send the same way a click does.
		/// </summary>
		private void ShareView_KeyDown(object sender, KeyEventArgs e)
		{
			// && binds tighter than ||, so this means Alt+S or Ctrl+Enter.
			if (e.Alt && e.KeyCode == Keys.S || (e.Control && e.KeyCode == Keys.Return))
				sendButton_Click(sendButton, EventArgs.Empty);
		}

		private void toTextEditor_TextChanged(object sender, EventArgs e)
		{
			// Only the invalid-address notice is cleared, and only once the field has text; other
			// notices stay.
			if (string.IsNullOrEmpty(toTextEditor.Text.Trim()))
				return;
			if (informationLabel.Text == Resources.EnterValidEmailAddress)
				informationLabel.Text = string.Empty;
		}

		/// <summary>
		/// Runs on every edit, rescanning Lines each time.
		/// </summary>
		private void descriptionTextEditor_TextChanged(object sender, EventArgs e)
		{
			Title = WindowTitle;
		}

		/// <summary>
		/// Blocks typed line breaks only. Pasted text can still hold several lines, which is why
		/// WindowTitle scans Lines.
		/// </summary>
		private void descriptionTextEditor_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode.Equals(Keys.Return))
				e.SuppressKeyPress = true;
		}

		#endregion

		#region ISendView Members

		void ISendView.Show()
		{
			ShowModeless();
		}

		bool ISendView.MediaWarningMessage()
		{
			// Holds only while the label shows exactly the resource text passed to ShowMessage.
			return informationLabel.Text == Resources.NoMediaToShareAlert;
		}

		/// <summary>
		/// Unlike RemoveMediaItems, this leaves the no-media warning as it was;
		/// ShowNoMediaWarningMessage controls it separately.
		/// </summary>
		void ISendView.AddMediaItems(IEnumerable<IMedia> mediaItems)
		{
			thumbnailViewer.AddRange(mediaItems);
		}

		void ISendView.ShowMessage(string message)
		{
			informationLabel.Text = message;
			// The label stays red for any later text.
			informationLabel.Appearance.ForeColor = Color.Red;
		}

		/// <summary>
		/// There is no default case, so any other value leaves focus where it is.
		/// </summary>
		void ISendView.Focus(SendViewControl sendViewControl)
		{
			switch(sendViewControl)
			{
				case SendViewControl.ToEmail:
					toTextEditor.Focus();
					break;
				case SendViewControl.Subject:
					descriptionTextEditor.Focus();
					break;
				case SendViewControl.Media:
					thumbnailViewer.Focus();
					break;
			}
		}

		void ISendView.ShowNoMediaWarningMessage(bool show)
		{
			thumbnailViewer.ShowNoMediaWarning(show, false);
		}

		void ISendView.RemoveMediaItems(IList<IMedia> mediaItems)
		{
			thumbnailViewer.RemoveMedia(mediaItems);
			// The warning appears as soon as the last item is removed.
			thumbnailViewer.ShowNoMediaWarning(thumbnailViewer.MediaCount <= 0, false);
		}

		void ISendView.DoDragDrop(string key)
		{
			thumbnailViewer.DoDragDrop(key);
		}
		#endregion

		/// <summary>
		/// Neither argument is read. Closing cannot be cancelled from here.
		/// </summary>
		public override void OnClosing(CancelEventArgs e, bool dialogResult)
		{
			// Unhooked first, so the presenter receives no viewer events once the viewer is
			// disposed.
			UnRegisterEvents();
			thumbnailViewer.Dispose();
			// Raised last, after the viewer is disposed, with this view as sender.
			CloseFriendSelector(this, EventArgs.Empty);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Guards calls made before the panel exists. Refresh redraws the borders at the new
			// sizes.
			if (inputControlPanel != null)
				inputControlPanel.Refresh();
		}

		private void inputControlPanel_Paint(object sender, PaintEventArgs e)
		{
			var lineColor = Color.FromArgb(171, 173, 179);

			// A darker line at y = 0 across the full panel width, drawn before the editor frames.
			using (Pen topLinePen = new Pen(Color.FromArgb(142, 142, 142), 1))
			{
				e.Graphics.DrawLine(topLinePen, 0, 0, inputControlPanel.Width, 0);
			}

			using (Pen edgePen = new Pen(lineColor, 1))
			{
				// The editors have no border, so frames are drawn here. The To frame is widened to
				// enclose the friend button. With the editor at (20,10), size 200x20, and a
				// 24-wide button, the outline is at (15,7) sized 232x26 and the fill at (16,8)
				// sized 231x25, one pixel inside.
				e.Graphics.DrawRectangle(edgePen, toTextEditor.Location.X - 5, toTextEditor.Location.Y - 3,
										 toTextEditor.Width + selectFriendButton.Width + 8, toTextEditor.Height + 6);
				e.Graphics.FillRectangle(Brushes.White, toTextEditor.Location.X - 4, toTextEditor.Location.Y - 2,
										 toTextEditor.Width + selectFriendButton.Width + 7, toTextEditor.Height + 5);
				// Same framing for the subject editor, without room for a button. With the editor
				// at (20,40) sized 200x60, the outline is at (15,37) sized 208x66 and the fill at
				// (16,38) sized 207x65. Because the fill is painted after the outline and one
				// pixel inside it, all four outline edges stay visible.
				e.Graphics.DrawRectangle(edgePen, descriptionTextEditor.Location.X - 5,
										 descriptionTextEditor.Location.Y - 3, descriptionTextEditor.Width + 8,
										 descriptionTextEditor.Height + 6);
				e.Graphics.FillRectangle(Brushes.White, descriptionTextEditor.Location.X - 4, descriptionTextEditor.Location.Y - 2,
										 descriptionTextEditor.Width + 7, descriptionTextEditor.Height + 5);
			}
		}

		/// <summary>
		/// Passes the button and the real click args, unlike the mouse-down path, which sends
		/// nulls.
		/// </summary>
		private void selectFriendButton_Click(object sender, EventArgs e)
		{
			selectFriend(sender, e);
		}

		public IList<IMedia> MediaItems
		{
			get
			{
				return thumbnailViewer.GetMediaList();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the controls. Sizes, positions and texts come from the resource file through
		/// ApplyResources. toLabel and descriptionLabel share the appearance1 object, so changing
		/// the appearance of either label changes both.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SendView));
			MediaThumbnailRenderer mediaThumbnailRenderer1 = new MediaThumbnailRenderer();
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			selectedMediaPanel = new ExtendedPanel();
			thumbnailViewer = new ThumbnailViewer();
			inputControlPanel = new ExtendedPanel();
			sendButton = new ExtendedButton();
			toTextEditor = new TextBox();
			toLabel = new UltraLabel();
			selectFriendButton = new ExtendedButton();
			shareLabel = new UltraLabel();
			informationLabel = new UltraLabel();
			descriptionTextEditor = new PromptedTextBox();
			descriptionLabel = new UltraLabel();
			selectedMediaPanel.SuspendLayout();
			inputControlPanel.SuspendLayout();
			SuspendLayout();
			// 
			// selectedMediaPanel
			// 
			selectedMediaPanel.AllowDrop = true;
			selectedMediaPanel.Controls.Add(thumbnailViewer);
			resources.ApplyResources(selectedMediaPanel, "selectedMediaPanel");
			selectedMediaPanel.Name = "selectedMediaPanel";
			// 
			// thumbnailViewer
			// 
			thumbnailViewer.AllowDrop = true;
			resources.ApplyResources(thumbnailViewer, "thumbnailViewer");
			thumbnailViewer.FadeThumbnails = false;
			thumbnailViewer.HideProgressIcon = false;
			thumbnailViewer.LoadingWarningText = null;
			thumbnailViewer.Name = "thumbnailViewer";
			thumbnailViewer.NoMediaWarningText = null;
			mediaThumbnailRenderer1.EnableDownload = false;
			mediaThumbnailRenderer1.FadeThumbnail = false;
			mediaThumbnailRenderer1.HideProgressIcon = false;
			thumbnailViewer.ThumbnailRenderer = mediaThumbnailRenderer1;
			thumbnailViewer.ViewMode = ListViewMode.Thumbnail;
			// 
			// inputControlPanel
			// 
			inputControlPanel.Controls.Add(sendButton);
			inputControlPanel.Controls.Add(toTextEditor);
			inputControlPanel.Controls.Add(toLabel);
			inputControlPanel.Controls.Add(selectFriendButton);
			inputControlPanel.Controls.Add(shareLabel);
			inputControlPanel.Controls.Add(informationLabel);
			inputControlPanel.Controls.Add(descriptionTextEditor);
			inputControlPanel.Controls.Add(descriptionLabel);
			resources.ApplyResources(inputControlPanel, "inputControlPanel");
			inputControlPanel.Name = "inputControlPanel";
			inputControlPanel.Paint += new PaintEventHandler(inputControlPanel_Paint);
			// 
			// sendButton
			// 
			resources.ApplyResources(sendButton, "sendButton");
			sendButton.BackColor = Color.Transparent;
			sendButton.BackColorEnd = Color.FromArgb(206, 206, 208);
			sendButton.BackColorStart = Color.FromArgb(236, 237, 239);
			sendButton.BorderColor = Color.FromArgb(152, 156, 162);
			sendButton.ButtonType = ButtonType.Normal;
			sendButton.CornerRadius = 5f;
			sendButton.DisabledImage = null;
			sendButton.EmbossedText = false;
			sendButton.FlatAppearance.BorderColor = Color.FromArgb(1, 236, 237, 239);
			sendButton.FlatAppearance.BorderSize = 0;
			sendButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			sendButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			sendButton.ForeColor = Color.FromArgb(64, 64, 64);
			sendButton.Image = null;
			sendButton.Name = "sendButton";
			sendButton.SquareLeft = false;
			sendButton.SquareRight = false;
			sendButton.ToggleState = State.Normal;
			sendButton.UseVisualStyleBackColor = false;
			sendButton.Click += new EventHandler(sendButton_Click);
			// 
			// toTextEditor
			// 
			resources.ApplyResources(toTextEditor, "toTextEditor");
			toTextEditor.BorderStyle = BorderStyle.None;
			toTextEditor.Name = "toTextEditor";
			toTextEditor.TextChanged += new EventHandler(toTextEditor_TextChanged);
			// 
			// toLabel
			// 
			appearance1.ForeColor = Color.FromArgb(64, 64, 64);
			resources.ApplyResources(appearance1, "appearance1");
			resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
			appearance1.ForceApplyResources = "FontData|";
			toLabel.Appearance = appearance1;
			resources.ApplyResources(toLabel, "toLabel");
			toLabel.Name = "toLabel";
			// 
			// selectFriendButton
			// 
			resources.ApplyResources(selectFriendButton, "selectFriendButton");
			selectFriendButton.BackColor = Color.Transparent;
			selectFriendButton.BackColorEnd = Color.FromArgb(206, 206, 208);
			selectFriendButton.BackColorStart = Color.FromArgb(236, 237, 239);
			selectFriendButton.BorderColor = Color.FromArgb(152, 156, 162);
			selectFriendButton.ButtonType = ButtonType.Normal;
			selectFriendButton.CornerRadius = 4f;
			selectFriendButton.DisabledImage = null;
			selectFriendButton.EmbossedText = false;
			selectFriendButton.FlatAppearance.BorderColor = Color.FromArgb(1, 236, 237, 239);
			selectFriendButton.FlatAppearance.BorderSize = 0;
			selectFriendButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			selectFriendButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			selectFriendButton.ForeColor = Color.FromArgb(64, 64, 64);
			selectFriendButton.Image = null;
			selectFriendButton.Name = "selectFriendButton";
			selectFriendButton.SquareLeft = false;
			selectFriendButton.SquareRight = false;
			selectFriendButton.TabStop = false;
			selectFriendButton.ToggleState = State.Normal;
			selectFriendButton.UseVisualStyleBackColor = false;
			selectFriendButton.Click += new EventHandler(selectFriendButton_Click);
			// 
			// shareLabel
			// 
			resources.ApplyResources(shareLabel, "shareLabel");
			resources.ApplyResources(appearance2, "appearance2");
			resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
			appearance2.ForceApplyResources = "FontData|";
			shareLabel.Appearance = appearance2;
			shareLabel.Name = "shareLabel";
			// 
			// informationLabel
			// 
			resources.ApplyResources(informationLabel, "informationLabel");
			appearance5.BackColor = Color.Transparent;
			appearance5.BackHatchStyle = BackHatchStyle.None;
			appearance5.ForeColor = Color.FromArgb(133, 133, 133);
			resources.ApplyResources(appearance5, "appearance5");
			resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
			appearance5.ForceApplyResources = "FontData|";
			informationLabel.Appearance = appearance5;
			informationLabel.Name = "informationLabel";
			informationLabel.UseAppStyling = false;
			// 
			// descriptionTextEditor
			// 
			resources.ApplyResources(descriptionTextEditor, "descriptionTextEditor");
			descriptionTextEditor.BorderStyle = BorderStyle.None;
			descriptionTextEditor.FocusSelect = true;
			descriptionTextEditor.Name = "descriptionTextEditor";
			descriptionTextEditor.PromptFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			descriptionTextEditor.PromptForeColor = SystemColors.GrayText;
			descriptionTextEditor.PromptText = "";
			descriptionTextEditor.TextChanged += new EventHandler(descriptionTextEditor_TextChanged);
			descriptionTextEditor.KeyDown += new KeyEventHandler(descriptionTextEditor_KeyDown);
			// 
			// descriptionLabel
			// 
			descriptionLabel.Appearance = appearance1;
			resources.ApplyResources(descriptionLabel, "descriptionLabel");
			descriptionLabel.Name = "descriptionLabel";
			// 
			// SendView
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(selectedMediaPanel);
			Controls.Add(inputControlPanel);
			MinimumSize = new Size(353, 300);
			Name = "SendView";
			KeyDown += new KeyEventHandler(ShareView_KeyDown);
			selectedMediaPanel.ResumeLayout(false);
			inputControlPanel.ResumeLayout(false);
			inputControlPanel.PerformLayout();
			ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private ExtendedPanel inputControlPanel;
		/// <summary>
		/// Supplies both the Subject property and the window title.
		/// </summary>
		private PromptedTextBox descriptionTextEditor;
		private UltraLabel descriptionLabel;
		private ExtendedPanel selectedMediaPanel;
		private UltraLabel informationLabel;
		/// <summary>
		/// All media, the drag and key events, and the no-media warning go through this control.
		/// OnClosing disposes it before the form is disposed.
		/// </summary>
		private ThumbnailViewer thumbnailViewer;
		private UltraLabel shareLabel;
		private ExtendedButton selectFriendButton;
		private UltraLabel toLabel;
		/// <summary>
		/// A borderless plain TextBox; inputControlPanel_Paint draws its frame wide enough to
		/// include selectFriendButton.
		/// </summary>
		private TextBox toTextEditor;
		private ExtendedButton sendButton;
	}
}
