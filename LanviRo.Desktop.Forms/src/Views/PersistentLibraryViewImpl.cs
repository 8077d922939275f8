/*
 * A user control that builds a library browser: a header with a search box and labels, a splitter
 * holding four list columns beside a thumbnail pane, and a bottom bar with buttons and a
 * thumbnail-size track bar. Beyond building these controls, its code does three things. A Layout
 * handler shares the column strip's width among the lists. Three of the lists route their mouse
 * events to shared handlers that detect a drag and raise MediaBrowserItemDrag. Hiding the control
 * raises Deactivated. The drag state is a single pair of fields shared by all three lists, so each
 * drag depends on a mouse-down arming it first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
	public sealed class PersistentLibraryViewImpl : UserControl
	{
		private IContainer components;

		public event EventHandler Deactivated
		{
			add
			{
				m_Deactivated = (EventHandler)Delegate.Combine(m_Deactivated, value);
			}
			remove
			{
				m_Deactivated = (EventHandler)Delegate.Remove(m_Deactivated, value);
			}
		}

		public event EventHandler<MediaBrowserItemDragEventArgs> MediaBrowserItemDrag
		{
			add
			{
				m_MediaBrowserItemDrag = (EventHandler<MediaBrowserItemDragEventArgs>)Delegate.Combine(m_MediaBrowserItemDrag, value);
			}
			remove
			{
				m_MediaBrowserItemDrag = (EventHandler<MediaBrowserItemDragEventArgs>)Delegate.Remove(m_MediaBrowserItemDrag, value);
			}
		}

		internal Infragistics.Win.UltraWinEditors.UltraTrackBar trackBarPane;

		internal Label folderNameLabel;

		internal Label itemsCountLabel;

		internal Label viewModeLabel;

		internal Label thumbnailSizeLabel;

		internal ToolTip toolTip;

		internal ContextMenuStrip searchContextMenuStrip;

		internal ToolStripMenuItem searchMenuItem;

		internal ToolStripMenuItem searchAllMenuItem;

		internal ToolStripMenuItem searchNameMenuItem;

		internal ToolStripMenuItem searchArtistMenuItem;

		internal ToolStripMenuItem searchAlbumMenuItem;

		internal ToolStripMenuItem searchGenreMenuItem;

		internal ExtendedButton viewButton;

		internal ExtendedButton youTubeButton;

		internal ExtendedButton flickrButton;

		internal ExtendedButton sendButton;

		internal ExtendedButton thumbnailViewModeButton;

		internal ExtendedButton deleteButton;

		internal ExtendedButton listViewModeButton;

		internal ExtendedPanel thumbTrackbarPane;

		internal ExtendedButton maximumResize;

		internal ExtendedButton minimumResize;

		internal ExtendedPanel thumbnailPane;

		internal ExtendedPanel bottomPane;

		internal ExtendedPanel thumbnailResizerPane;

		internal ExtendedFlowLayoutPanel flowLayoutLeftPanel;

		internal ExtendedFlowLayoutPanel flowLayoutRightPanel;

		internal ExtendedDividerPanel extendedDividerPanel;

		internal ExtendedPanel headerPane;

		internal ExtendedPanel leftPanel;

		internal SearchBox searchTextBox;

		private ExtendedFlowLayoutPanel browserFlowLayoutPanel;

		internal PersistentLibraryListBox subCategory3;

		internal PersistentLibraryListBox categoryList;

		internal PersistentLibraryListBox subCategory1;

		internal PersistentLibraryListBox subCategory2;

		internal ExtendedSplitContainer libraryBrowserSplitter;

		internal ExtendedPanel columnSeparator1;

		internal ExtendedPanel columnSeparator2;

		internal ExtendedPanel columnSeparator3;

		/// <summary>
		/// Starts as an empty handler so OnVisibleChanged can raise the event without a null check;
		/// subscribers added through the accessor are combined onto it.
		/// </summary>
		private EventHandler m_Deactivated = delegate
		{
		};

		private EventHandler<MediaBrowserItemDragEventArgs> m_MediaBrowserItemDrag = delegate
		{
		};

		/// <summary>
		/// Half the system drag size; HandleMouseDown centres a full drag-size rectangle on the
		/// press point, e.g. a 4x4 drag size at (10,10) gives a rectangle from (8,8) sized 4x4.
		/// </summary>
		private readonly int halfWidth = SystemInformation.DragSize.Width / 2;

		private readonly int halfHeight = SystemInformation.DragSize.Height / 2;

		/// <summary>
		/// Empty means no drag is armed; HandleMouseMove ignores moves until a press over an item
		/// sets it.
		/// </summary>
		private Rectangle dragRectangle = Rectangle.Empty;

		/// <summary>
		/// Index of the pressed item, passed in the drag event args.
		/// </summary>
		private int hitIndex = -1;

		public PersistentLibraryViewImpl()
		{
			// Runs first so the back colour and fill docking set below override any values applied
			// from resources.
			InitializeComponent();
			BackColor = Color.White;
			Dock = DockStyle.Fill;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Raises Deactivated only when the control becomes hidden, not when it is shown.
			if (!Visible)
			{
				m_Deactivated(this, EventArgs.Empty);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// On resize, the bottom pane is repainted and docked to the bottom again, but only
			// while it is visible.
			if (bottomPane.Visible)
			{
				bottomPane.Refresh();
				bottomPane.Dock = DockStyle.Bottom;
			}
		}

		/// <summary>
		/// Every ExtendedPanel child is treated as a 1-pixel separator, and the width left over is
		/// split among the lists, e.g. width 604 with 3 separators gives 601, so each list gets 150
		/// and the last list gets 151.
		/// </summary>
		private void browserFlowLayoutPanel_Layout(object sender, LayoutEventArgs e)
		{
			int separatorCount = 0;
			foreach (Control control in browserFlowLayoutPanel.Controls)
			{
				if (control is ExtendedPanel)
				{
					separatorCount++;
				}
			}
			int separatorWidth = 1;
			int columnCount = browserFlowLayoutPanel.Controls.Count - separatorCount;
			int availableWidth = browserFlowLayoutPanel.Width - separatorCount * separatorWidth;
			int columnWidth = availableWidth / columnCount;
			int remainder = availableWidth - columnWidth * columnCount;
			Control lastControl = browserFlowLayoutPanel.Controls[browserFlowLayoutPanel.Controls.Count - 1];
			foreach (Control current in browserFlowLayoutPanel.Controls)
			{
				int height = browserFlowLayoutPanel.Height;
				if (browserFlowLayoutPanel.HorizontalScroll.Visible)
				{
					height -= SystemInformation.HorizontalScrollBarHeight;
				}
				int width = separatorWidth;
				if (!(current is ExtendedPanel))
				{
					// A list never shrinks below its minimum width (150 for these lists), so
					// narrow panels overflow and show a horizontal scroll bar, which the height
					// step above makes room for.
					width = Math.Max(current.MinimumSize.Width, columnWidth);
					// The leftover pixels from integer division go to the last control, but only
					// when that control is a list and not a separator.
					if (remainder > 0 && current == lastControl)
					{
						width += remainder;
					}
				}
				current.Size = new Size(width, height);
			}
		}

		private void subCategory1_MouseDown(object sender, MouseEventArgs e)
		{
			HandleMouseDown(subCategory1, e);
		}

		private void subCategory1_MouseMove(object sender, MouseEventArgs e)
		{
			HandleMouseMove(SearchCategory.SubCategory1, subCategory1, e);
		}

		private void subCategory1_MouseUp(object sender, MouseEventArgs e)
		{
			HandleMouseUp(subCategory1);
		}

		private void subCategory2_MouseDown(object sender, MouseEventArgs e)
		{
			HandleMouseDown(subCategory2, e);
		}

		private void subCategory2_MouseMove(object sender, MouseEventArgs e)
		{
			HandleMouseMove(SearchCategory.SubCategory2, subCategory2, e);
		}

		private void subCategory2_MouseUp(object sender, MouseEventArgs e)
		{
			HandleMouseUp(subCategory2);
		}

		private void subCategory3_MouseDown(object sender, MouseEventArgs e)
		{
			HandleMouseDown(subCategory3, e);
		}

		private void subCategory3_MouseMove(object sender, MouseEventArgs e)
		{
			HandleMouseMove(SearchCategory.SubCategory3, subCategory3, e);
		}

		private void subCategory3_MouseUp(object sender, MouseEventArgs e)
		{
			HandleMouseUp(subCategory3);
		}

		/// <summary>
		/// Each press clears any previous drag state. A left press over a real item captures the
		/// mouse, so moves still reach this list outside its bounds, and arms the drag rectangle.
		/// </summary>
		private void HandleMouseDown(ListBox listBox, MouseEventArgs e)
		{
			dragRectangle = Rectangle.Empty;
			if (e.Button == MouseButtons.Left)
			{
				hitIndex = listBox.IndexFromPoint(e.X, e.Y);
				if (hitIndex >= 0 && hitIndex < listBox.Items.Count)
				{
					listBox.Capture = true;
					dragRectangle = new Rectangle(e.X - halfWidth, e.Y - halfHeight, halfWidth * 2, halfHeight * 2);
				}
			}
		}

		private void HandleMouseMove(SearchCategory searchCategory, ListBox listBox, MouseEventArgs e)
		{
			// A drag starts only once the pointer leaves the armed rectangle. Clearing the
			// rectangle before raising the event makes it fire at most once per press.
			if (!dragRectangle.IsEmpty && !dragRectangle.Contains(new Point(e.X, e.Y)))
			{
				listBox.Capture = false;
				dragRectangle = Rectangle.Empty;
				m_MediaBrowserItemDrag(this, new MediaBrowserItemDragEventArgs(searchCategory, listBox, hitIndex));
			}
		}

		private void HandleMouseUp(ListBox listBox)
		{
			// Releasing the button disarms the drag, so a plain click never raises
			// MediaBrowserItemDrag.
			listBox.Capture = false;
			dragRectangle = Rectangle.Empty;
		}

		protected override void Dispose(bool disposing)
		{
			// The container holds the tooltip and the search context menu, which were created with
			// it.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is suspended on every container while children are added and resources applied,
		/// and resumed at the end. The three sub-category lists get mouse handlers, but
		/// categoryList does not. The browser panel's Layout event is wired to the column-sizing
		/// handler.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(
				typeof(LanviRo.Desktop.Views.PersistentLibraryViewImpl));
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			toolTip = new System.Windows.Forms.ToolTip(components);
			searchContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
			searchMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			searchAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			searchNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			searchArtistMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			searchAlbumMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			searchGenreMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			libraryBrowserSplitter = new LanviRo.Desktop.Controls.ExtendedSplitContainer();
			browserFlowLayoutPanel = new LanviRo.Desktop.Controls.ExtendedFlowLayoutPanel();
			categoryList = new LanviRo.Desktop.Controls.PersistentLibraryListBox();
			columnSeparator1 = new LanviRo.Desktop.Controls.ExtendedPanel();
			subCategory1 = new LanviRo.Desktop.Controls.PersistentLibraryListBox();
			columnSeparator2 = new LanviRo.Desktop.Controls.ExtendedPanel();
			subCategory2 = new LanviRo.Desktop.Controls.PersistentLibraryListBox();
			columnSeparator3 = new LanviRo.Desktop.Controls.ExtendedPanel();
			subCategory3 = new LanviRo.Desktop.Controls.PersistentLibraryListBox();
			thumbnailPane = new LanviRo.Desktop.Controls.ExtendedPanel();
			bottomPane = new LanviRo.Desktop.Controls.ExtendedPanel();
			thumbnailResizerPane = new LanviRo.Desktop.Controls.ExtendedPanel();
			thumbnailSizeLabel = new System.Windows.Forms.Label();
			thumbTrackbarPane = new LanviRo.Desktop.Controls.ExtendedPanel();
			trackBarPane = new Infragistics.Win.UltraWinEditors.UltraTrackBar();
			minimumResize = new LanviRo.Desktop.Controls.ExtendedButton();
			maximumResize = new LanviRo.Desktop.Controls.ExtendedButton();
			flowLayoutRightPanel = new LanviRo.Desktop.Controls.ExtendedFlowLayoutPanel();
			sendButton = new LanviRo.Desktop.Controls.ExtendedButton();
			youTubeButton = new LanviRo.Desktop.Controls.ExtendedButton();
			flickrButton = new LanviRo.Desktop.Controls.ExtendedButton();
			extendedDividerPanel = new LanviRo.Desktop.Controls.ExtendedDividerPanel();
			viewButton = new LanviRo.Desktop.Controls.ExtendedButton();
			flowLayoutLeftPanel = new LanviRo.Desktop.Controls.ExtendedFlowLayoutPanel();
			deleteButton = new LanviRo.Desktop.Controls.ExtendedButton();
			leftPanel = new LanviRo.Desktop.Controls.ExtendedPanel();
			thumbnailViewModeButton = new LanviRo.Desktop.Controls.ExtendedButton();
			listViewModeButton = new LanviRo.Desktop.Controls.ExtendedButton();
			viewModeLabel = new System.Windows.Forms.Label();
			headerPane = new LanviRo.Desktop.Controls.ExtendedPanel();
			searchTextBox = new LanviRo.Desktop.Controls.SearchBox();
			itemsCountLabel = new System.Windows.Forms.Label();
			folderNameLabel = new System.Windows.Forms.Label();
			searchContextMenuStrip.SuspendLayout();
			libraryBrowserSplitter.Panel1.SuspendLayout();
			libraryBrowserSplitter.Panel2.SuspendLayout();
			libraryBrowserSplitter.SuspendLayout();
			browserFlowLayoutPanel.SuspendLayout();
			bottomPane.SuspendLayout();
			thumbnailResizerPane.SuspendLayout();
			thumbTrackbarPane.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(trackBarPane)).BeginInit();
			flowLayoutRightPanel.SuspendLayout();
			flowLayoutLeftPanel.SuspendLayout();
			leftPanel.SuspendLayout();
			headerPane.SuspendLayout();
			SuspendLayout();
			searchContextMenuStrip.Items.AddRange(new ToolStripItem[]{
		searchMenuItem,
		searchAllMenuItem,
		searchNameMenuItem,
		searchArtistMenuItem,
		searchAlbumMenuItem,
		searchGenreMenuItem
		});
			searchContextMenuStrip.Name = "searchContextMenuStrip";
			resources.ApplyResources(searchContextMenuStrip, "searchContextMenuStrip");
			resources.ApplyResources(searchMenuItem, "searchMenuItem");
			searchMenuItem.Name = "searchMenuItem";
			searchAllMenuItem.Name = "searchAllMenuItem";
			resources.ApplyResources(searchAllMenuItem, "searchAllMenuItem");
			searchNameMenuItem.Name = "searchNameMenuItem";
			resources.ApplyResources(searchNameMenuItem, "searchNameMenuItem");
			searchArtistMenuItem.Name = "searchArtistMenuItem";
			resources.ApplyResources(searchArtistMenuItem, "searchArtistMenuItem");
			searchAlbumMenuItem.Name = "searchAlbumMenuItem";
			resources.ApplyResources(searchAlbumMenuItem, "searchAlbumMenuItem");
			searchGenreMenuItem.Name = "searchGenreMenuItem";
			resources.ApplyResources(searchGenreMenuItem, "searchGenreMenuItem");
			libraryBrowserSplitter.BackColor = Color.FromArgb(132, 132, 132);
			resources.ApplyResources(libraryBrowserSplitter, "libraryBrowserSplitter");
			libraryBrowserSplitter.Name = "libraryBrowserSplitter";
			libraryBrowserSplitter.Panel1.Controls.Add(browserFlowLayoutPanel);
			libraryBrowserSplitter.Panel2.Controls.Add(thumbnailPane);
			resources.ApplyResources(browserFlowLayoutPanel, "browserFlowLayoutPanel");
			browserFlowLayoutPanel.BackColor = Color.FromArgb(132, 132, 132);
			browserFlowLayoutPanel.Controls.Add(categoryList);
			browserFlowLayoutPanel.Controls.Add(columnSeparator1);
			browserFlowLayoutPanel.Controls.Add(subCategory1);
			browserFlowLayoutPanel.Controls.Add(columnSeparator2);
			browserFlowLayoutPanel.Controls.Add(subCategory2);
			browserFlowLayoutPanel.Controls.Add(columnSeparator3);
			browserFlowLayoutPanel.Controls.Add(subCategory3);
			browserFlowLayoutPanel.MinimumSize = new System.Drawing.Size(50, 2);
			browserFlowLayoutPanel.Name = "browserFlowLayoutPanel";
			browserFlowLayoutPanel.Layout += new System.Windows.Forms.LayoutEventHandler(browserFlowLayoutPanel_Layout);
			categoryList.BackColor = Color.FromArgb(237, 237, 237);
			categoryList.BorderStyle = System.Windows.Forms.BorderStyle.None;
			categoryList.DisabledColor = Color.Gray;
			categoryList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			resources.ApplyResources(categoryList, "categoryList");
			categoryList.ForeColor = Color.Black;
			categoryList.FormattingEnabled = true;
			categoryList.MinimumSize = new System.Drawing.Size(150, 4);
			categoryList.Name = "categoryList";
			categoryList.ShowToolTip = false;
			columnSeparator1.BackColor = Color.FromArgb(180, 180, 180);
			resources.ApplyResources(columnSeparator1, "columnSeparator1");
			columnSeparator1.Name = "columnSeparator1";
			subCategory1.BackColor = Color.FromArgb(237, 237, 237);
			subCategory1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			subCategory1.DisabledColor = Color.Gray;
			subCategory1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			resources.ApplyResources(subCategory1, "subCategory1");
			subCategory1.ForeColor = Color.Black;
			subCategory1.FormattingEnabled = true;
			subCategory1.MinimumSize = new System.Drawing.Size(150, 4);
			subCategory1.Name = "subCategory1";
			subCategory1.ShowToolTip = true;
			subCategory1.MouseUp += new System.Windows.Forms.MouseEventHandler(subCategory1_MouseUp);
			subCategory1.MouseMove += new System.Windows.Forms.MouseEventHandler(subCategory1_MouseMove);
			subCategory1.MouseDown += new System.Windows.Forms.MouseEventHandler(subCategory1_MouseDown);
			columnSeparator2.BackColor = Color.FromArgb(180, 180, 180);
			resources.ApplyResources(columnSeparator2, "columnSeparator2");
			columnSeparator2.Name = "columnSeparator2";
			subCategory2.BackColor = Color.FromArgb(237, 237, 237);
			subCategory2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			subCategory2.DisabledColor = Color.Gray;
			subCategory2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			resources.ApplyResources(subCategory2, "subCategory2");
			subCategory2.ForeColor = Color.Black;
			subCategory2.FormattingEnabled = true;
			subCategory2.MinimumSize = new System.Drawing.Size(150, 4);
			subCategory2.Name = "subCategory2";
			subCategory2.ShowToolTip = false;
			subCategory2.MouseUp += new System.Windows.Forms.MouseEventHandler(subCategory2_MouseUp);
			subCategory2.MouseMove += new System.Windows.Forms.MouseEventHandler(subCategory2_MouseMove);
			subCategory2.MouseDown += new System.Windows.Forms.MouseEventHandler(subCategory2_MouseDown);
			columnSeparator3.BackColor = Color.FromArgb(180, 180, 180);
			resources.ApplyResources(columnSeparator3, "columnSeparator3");
			columnSeparator3.Name = "columnSeparator3";
			subCategory3.BackColor = Color.FromArgb(237, 237, 237);
			subCategory3.BorderStyle = System.Windows.Forms.BorderStyle.None;
			subCategory3.DisabledColor = Color.Gray;
			subCategory3.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			resources.ApplyResources(subCategory3, "subCategory3");
			subCategory3.ForeColor = Color.Black;
			subCategory3.FormattingEnabled = true;
			subCategory3.MinimumSize = new System.Drawing.Size(150, 4);
			subCategory3.Name = "subCategory3";
			subCategory3.ShowToolTip = false;
			subCategory3.MouseUp += new System.Windows.Forms.MouseEventHandler(subCategory3_MouseUp);
			subCategory3.MouseMove += new System.Windows.Forms.MouseEventHandler(subCategory3_MouseMove);
			subCategory3.MouseDown += new System.Windows.Forms.MouseEventHandler(subCategory3_MouseDown);
			thumbnailPane.AllowDrop = true;
			thumbnailPane.BackColor = Color.White;
			resources.ApplyResources(thumbnailPane, "thumbnailPane");
			thumbnailPane.Name = "thumbnailPane";
			bottomPane.BackColor = Color.FromArgb(120, 126, 130);
			bottomPane.Controls.Add(thumbnailResizerPane);
			bottomPane.Controls.Add(flowLayoutRightPanel);
			bottomPane.Controls.Add(flowLayoutLeftPanel);
			resources.ApplyResources(bottomPane, "bottomPane");
			bottomPane.Name = "bottomPane";
			resources.ApplyResources(thumbnailResizerPane, "thumbnailResizerPane");
			thumbnailResizerPane.BackColor = Color.Transparent;
			thumbnailResizerPane.Controls.Add(thumbnailSizeLabel);
			thumbnailResizerPane.Controls.Add(thumbTrackbarPane);
			thumbnailResizerPane.Controls.Add(minimumResize);
			thumbnailResizerPane.Controls.Add(maximumResize);
			thumbnailResizerPane.Name = "thumbnailResizerPane";
			resources.ApplyResources(thumbnailSizeLabel, "thumbnailSizeLabel");
			thumbnailSizeLabel.ForeColor = Color.Black;
			thumbnailSizeLabel.Name = "thumbnailSizeLabel";
			thumbTrackbarPane.BackColor = Color.Transparent;
			thumbTrackbarPane.Controls.Add(trackBarPane);
			resources.ApplyResources(thumbTrackbarPane, "thumbTrackbarPane");
			thumbTrackbarPane.Name = "thumbTrackbarPane";
			resources.ApplyResources(trackBarPane, "trackBarPane");
			trackBarPane.ButtonSettings.ShowIncrementButtons = Infragistics.Win.DefaultableBoolean.False;
			trackBarPane.ButtonSettings.ShowMinMaxButtons = Infragistics.Win.DefaultableBoolean.False;
			trackBarPane.LargeChange = 1;
			trackBarPane.MaxValue = 100;
			appearance3.BackColor = Color.LimeGreen;
			resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
			resources.ApplyResources(appearance3, "appearance3");
			appearance3.ForceApplyResources = "FontData|";
			trackBarPane.MidpointSettings.Appearance = appearance3;
			trackBarPane.MidpointSettings.Thickness = 5;
			trackBarPane.Name = "trackBarPane";
			trackBarPane.Padding = new System.Drawing.Size(0, 0);
			appearance4.BackColor = Color.Transparent;
			appearance4.Image = global::LanviRo.Desktop.Forms.Properties.Resources.SpeakerThumb;
			resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
			resources.ApplyResources(appearance4, "appearance4");
			appearance4.ForceApplyResources = "FontData|";
			trackBarPane.ThumbAppearance = appearance4;
			appearance5.BackColor2 = Color.FromArgb(255, 255, 128);
			resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
			resources.ApplyResources(appearance5, "appearance5");
			appearance5.ForceApplyResources = "FontData|";
			trackBarPane.TickmarkSettingsMajor.Appearance = appearance5;
			trackBarPane.TickmarkSettingsMajor.Visible = Infragistics.Win.DefaultableBoolean.False;
			appearance6.BackColor = Color.Lime;
			appearance6.BorderColor = Color.Blue;
			resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
			resources.ApplyResources(appearance6, "appearance6");
			appearance6.ForceApplyResources = "FontData|";
			trackBarPane.TickmarkSettingsMinor.Appearance = appearance6;
			trackBarPane.TickmarkSettingsMinor.Visible = Infragistics.Win.DefaultableBoolean.False;
			toolTip.SetToolTip(trackBarPane, resources.GetString("trackBarPane.ToolTip"));
			appearance7.BackColor = Color.Transparent;
			appearance7.BorderColor = Color.Blue;
			resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
			resources.ApplyResources(appearance7, "appearance7");
			appearance7.ForceApplyResources = "FontData|";
			trackBarPane.TrackAppearance = appearance7;
			trackBarPane.TrackThickness = 15;
			trackBarPane.UseAppStyling = false;
			trackBarPane.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
			trackBarPane.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			trackBarPane.Value = 50;
			trackBarPane.ValueObject = 50;
			minimumResize.BackColor = Color.Transparent;
			minimumResize.BackColorEnd = Color.FromArgb(120, 126, 130);
			minimumResize.BackColorStart = Color.FromArgb(120, 126, 130);
			minimumResize.BorderColor = Color.FromArgb(152, 156, 162);
			minimumResize.ButtonType = LanviRo.Desktop.Controls.ButtonType.Image;
			minimumResize.CornerRadius = 0f;
			minimumResize.DisabledImage = null;
			minimumResize.EmbossedText = false;
			minimumResize.FlatAppearance.BorderColor = Color.FromArgb(1, 120, 126, 130);
			minimumResize.FlatAppearance.BorderSize = 0;
			minimumResize.FlatAppearance.MouseDownBackColor = Color.Transparent;
			minimumResize.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(minimumResize, "minimumResize");
			minimumResize.ForeColor = Color.White;
			minimumResize.Image = global::LanviRo.Desktop.Forms.Properties.Resources.resizerLeft;
			minimumResize.Name = "minimumResize";
			minimumResize.SquareLeft = false;
			minimumResize.SquareRight = false;
			minimumResize.ToggleState = LanviRo.Desktop.Controls.State.Switch1;
			toolTip.SetToolTip(minimumResize, resources.GetString("minimumResize.ToolTip"));
			minimumResize.UseVisualStyleBackColor = false;
			maximumResize.BackColor = Color.Transparent;
			maximumResize.BackColorEnd = Color.FromArgb(120, 126, 130);
			maximumResize.BackColorStart = Color.FromArgb(120, 126, 130);
			maximumResize.BorderColor = Color.FromArgb(152, 156, 162);
			maximumResize.ButtonType = LanviRo.Desktop.Controls.ButtonType.Image;
			maximumResize.CornerRadius = 0f;
			maximumResize.DisabledImage = null;
			maximumResize.EmbossedText = false;
			maximumResize.FlatAppearance.BorderColor = Color.FromArgb(1, 120, 126, 130);
			maximumResize.FlatAppearance.BorderSize = 0;
			maximumResize.FlatAppearance.MouseDownBackColor = Color.Transparent;
			maximumResize.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(maximumResize, "maximumResize");
			maximumResize.ForeColor = Color.White;
			maximumResize.Image = global::LanviRo.Desktop.Forms.Properties.Resources.resizerRight;
			maximumResize.Name = "maximumResize";
			maximumResize.SquareLeft = false;
			maximumResize.SquareRight = false;
			maximumResize.ToggleState = LanviRo.Desktop.Controls.State.Switch1;
			toolTip.SetToolTip(maximumResize, resources.GetString("maximumResize.ToolTip"));
			maximumResize.UseVisualStyleBackColor = false;
			flowLayoutRightPanel.BackColor = Color.Transparent;
			flowLayoutRightPanel.Controls.Add(sendButton);
			flowLayoutRightPanel.Controls.Add(youTubeButton);
			flowLayoutRightPanel.Controls.Add(flickrButton);
			flowLayoutRightPanel.Controls.Add(extendedDividerPanel);
			flowLayoutRightPanel.Controls.Add(viewButton);
			resources.ApplyResources(flowLayoutRightPanel, "flowLayoutRightPanel");
			flowLayoutRightPanel.MinimumSize = new System.Drawing.Size(0, 76);
			flowLayoutRightPanel.Name = "flowLayoutRightPanel";
			sendButton.BackColor = Color.Transparent;
			sendButton.BackColorEnd = Color.FromArgb(184, 184, 184);
			sendButton.BackColorStart = Color.FromArgb(254, 254, 254);
			sendButton.BorderColor = Color.FromArgb(106, 106, 106);
			sendButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Theme;
			sendButton.CornerRadius = 3f;
			sendButton.DisabledImage = null;
			sendButton.EmbossedText = false;
			sendButton.FlatAppearance.BorderColor = Color.FromArgb(1, 254, 254, 254);
			sendButton.FlatAppearance.BorderSize = 0;
			sendButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			sendButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(sendButton, "sendButton");
			sendButton.ForeColor = Color.Black;
			sendButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.lanviRo4SendButton;
			sendButton.Name = "sendButton";
			sendButton.SquareLeft = false;
			sendButton.SquareRight = false;
			sendButton.ToggleState = LanviRo.Desktop.Controls.State.Switch1;
			toolTip.SetToolTip(sendButton, resources.GetString("sendButton.ToolTip"));
			sendButton.UseVisualStyleBackColor = false;
			youTubeButton.BackColor = Color.Transparent;
			youTubeButton.BackColorEnd = Color.FromArgb(184, 184, 184);
			youTubeButton.BackColorStart = Color.FromArgb(254, 254, 254);
			youTubeButton.BorderColor = Color.FromArgb(106, 106, 106);
			youTubeButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Theme;
			youTubeButton.CornerRadius = 3f;
			youTubeButton.DisabledImage = null;
			youTubeButton.EmbossedText = false;
			youTubeButton.FlatAppearance.BorderColor = Color.FromArgb(1, 254, 254, 254);
			youTubeButton.FlatAppearance.BorderSize = 0;
			youTubeButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			youTubeButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(youTubeButton, "youTubeButton");
			youTubeButton.ForeColor = Color.Black;
			youTubeButton.Image = null;
			youTubeButton.Name = "youTubeButton";
			youTubeButton.SquareLeft = false;
			youTubeButton.SquareRight = false;
			youTubeButton.ToggleState = LanviRo.Desktop.Controls.State.Switch1;
			toolTip.SetToolTip(youTubeButton, resources.GetString("youTubeButton.ToolTip"));
			youTubeButton.UseVisualStyleBackColor = false;
			flickrButton.BackColor = Color.Transparent;
			flickrButton.BackColorEnd = Color.FromArgb(184, 184, 184);
			flickrButton.BackColorStart = Color.FromArgb(254, 254, 254);
			flickrButton.BorderColor = Color.FromArgb(106, 106, 106);
			flickrButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Theme;
			flickrButton.CornerRadius = 3f;
			flickrButton.DisabledImage = null;
			flickrButton.EmbossedText = false;
			flickrButton.FlatAppearance.BorderColor = Color.FromArgb(1, 254, 254, 254);
			flickrButton.FlatAppearance.BorderSize = 0;
			flickrButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			flickrButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(flickrButton, "flickrButton");
			flickrButton.ForeColor = Color.Black;
			flickrButton.Image = null;
			flickrButton.Name = "flickrButton";
			flickrButton.SquareLeft = false;
			flickrButton.SquareRight = false;
			flickrButton.ToggleState = LanviRo.Desktop.Controls.State.Switch1;
			toolTip.SetToolTip(flickrButton, resources.GetString("flickrButton.ToolTip"));
			flickrButton.UseVisualStyleBackColor = false;
			extendedDividerPanel.Angle = 90f;
			extendedDividerPanel.Line1Color = Color.FromArgb(170, 170, 170);
			extendedDividerPanel.Line2Color = Color.FromArgb(170, 170, 170);
			resources.ApplyResources(extendedDividerPanel, "extendedDividerPanel");
			extendedDividerPanel.Name = "extendedDividerPanel";
			viewButton.BackColor = Color.Transparent;
			viewButton.BackColorEnd = Color.FromArgb(184, 184, 184);
			viewButton.BackColorStart = Color.FromArgb(254, 254, 254);
			viewButton.BorderColor = Color.FromArgb(106, 106, 106);
			viewButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Theme;
			viewButton.CornerRadius = 3f;
			viewButton.DisabledImage = null;
			viewButton.EmbossedText = false;
			viewButton.FlatAppearance.BorderColor = Color.FromArgb(1, 254, 254, 254);
			viewButton.FlatAppearance.BorderSize = 0;
			viewButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			viewButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(viewButton, "viewButton");
			viewButton.ForeColor = Color.Black;
			viewButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.view;
			viewButton.Name = "viewButton";
			viewButton.SquareLeft = false;
			viewButton.SquareRight = false;
			viewButton.ToggleState = LanviRo.Desktop.Controls.State.Switch1;
			viewButton.UseVisualStyleBackColor = false;
			flowLayoutLeftPanel.BackColor = Color.FromArgb(120, 126, 130);
			flowLayoutLeftPanel.Controls.Add(deleteButton);
			flowLayoutLeftPanel.Controls.Add(leftPanel);
			resources.ApplyResources(flowLayoutLeftPanel, "flowLayoutLeftPanel");
			flowLayoutLeftPanel.Name = "flowLayoutLeftPanel";
			deleteButton.BackColor = Color.Transparent;
			deleteButton.BackColorEnd = Color.FromArgb(184, 184, 184);
			deleteButton.BackColorStart = Color.FromArgb(254, 254, 254);
			deleteButton.BorderColor = Color.FromArgb(106, 106, 106);
			deleteButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.Theme;
			deleteButton.CornerRadius = 3f;
			deleteButton.DisabledImage = null;
			deleteButton.EmbossedText = false;
			deleteButton.FlatAppearance.BorderColor = Color.FromArgb(1, 254, 254, 254);
			deleteButton.FlatAppearance.BorderSize = 0;
			deleteButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			deleteButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(deleteButton, "deleteButton");
			deleteButton.ForeColor = Color.Black;
			deleteButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.trash_20x20;
			deleteButton.Name = "deleteButton";
			deleteButton.SquareLeft = false;
			deleteButton.SquareRight = false;
			deleteButton.ToggleState = LanviRo.Desktop.Controls.State.Switch1;
			toolTip.SetToolTip(deleteButton, resources.GetString("deleteButton.ToolTip"));
			deleteButton.UseVisualStyleBackColor = false;
			resources.ApplyResources(leftPanel, "leftPanel");
			leftPanel.BackColor = Color.Transparent;
			leftPanel.Controls.Add(thumbnailViewModeButton);
			leftPanel.Controls.Add(listViewModeButton);
			leftPanel.Controls.Add(viewModeLabel);
			leftPanel.Name = "leftPanel";
			thumbnailViewModeButton.BackColor = Color.Transparent;
			thumbnailViewModeButton.BackColorEnd = Color.FromArgb(184, 184, 184);
			thumbnailViewModeButton.BackColorStart = Color.FromArgb(254, 254, 254);
			thumbnailViewModeButton.BorderColor = Color.FromArgb(106, 106, 106);
			thumbnailViewModeButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.ToggleCheck;
			thumbnailViewModeButton.CornerRadius = 3f;
			thumbnailViewModeButton.DisabledImage = null;
			thumbnailViewModeButton.EmbossedText = false;
			thumbnailViewModeButton.FlatAppearance.BorderColor = Color.FromArgb(1, 254, 254, 254);
			thumbnailViewModeButton.FlatAppearance.BorderSize = 0;
			thumbnailViewModeButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			thumbnailViewModeButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(thumbnailViewModeButton, "thumbnailViewModeButton");
			thumbnailViewModeButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.thumbnail;
			thumbnailViewModeButton.Name = "thumbnailViewModeButton";
			thumbnailViewModeButton.SquareLeft = false;
			thumbnailViewModeButton.SquareRight = false;
			thumbnailViewModeButton.ToggleState = LanviRo.Desktop.Controls.State.On;
			toolTip.SetToolTip(thumbnailViewModeButton, resources.GetString("thumbnailViewModeButton.ToolTip"));
			thumbnailViewModeButton.UseVisualStyleBackColor = false;
			listViewModeButton.BackColor = Color.Transparent;
			listViewModeButton.BackColorEnd = Color.FromArgb(184, 184, 184);
			listViewModeButton.BackColorStart = Color.FromArgb(254, 254, 254);
			listViewModeButton.BorderColor = Color.FromArgb(106, 106, 106);
			listViewModeButton.ButtonType = LanviRo.Desktop.Controls.ButtonType.ToggleCheck;
			listViewModeButton.CornerRadius = 3f;
			listViewModeButton.DisabledImage = null;
			listViewModeButton.EmbossedText = false;
			listViewModeButton.FlatAppearance.BorderColor = Color.FromArgb(1, 254, 254, 254);
			listViewModeButton.FlatAppearance.BorderSize = 0;
			listViewModeButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			listViewModeButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			resources.ApplyResources(listViewModeButton, "listViewModeButton");
			listViewModeButton.Image = global::LanviRo.Desktop.Forms.Properties.Resources.List;
			listViewModeButton.Name = "listViewModeButton";
			listViewModeButton.SquareLeft = false;
			listViewModeButton.SquareRight = false;
			listViewModeButton.ToggleState = LanviRo.Desktop.Controls.State.Switch1;
			toolTip.SetToolTip(listViewModeButton, resources.GetString("listViewModeButton.ToolTip"));
			listViewModeButton.UseVisualStyleBackColor = false;
			resources.ApplyResources(viewModeLabel, "viewModeLabel");
			viewModeLabel.BackColor = Color.Transparent;
			viewModeLabel.ForeColor = Color.Black;
			viewModeLabel.Name = "viewModeLabel";
			headerPane.BackColor = Color.FromArgb(174, 174, 174);
			headerPane.Controls.Add(searchTextBox);
			headerPane.Controls.Add(itemsCountLabel);
			headerPane.Controls.Add(folderNameLabel);
			resources.ApplyResources(headerPane, "headerPane");
			headerPane.Name = "headerPane";
			resources.ApplyResources(searchTextBox, "searchTextBox");
			searchTextBox.BackColor = System.Drawing.SystemColors.Window;
			searchTextBox.FocusSelect = true;
			searchTextBox.ForeColor = Color.Transparent;
			searchTextBox.Name = "searchTextBox";
			searchTextBox.PromptFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			searchTextBox.PromptForeColor = System.Drawing.SystemColors.GrayText;
			searchTextBox.SearchOnEnter = false;
			resources.ApplyResources(itemsCountLabel, "itemsCountLabel");
			itemsCountLabel.BackColor = Color.Transparent;
			itemsCountLabel.ForeColor = Color.FromArgb(79, 79, 79);
			itemsCountLabel.Name = "itemsCountLabel";
			resources.ApplyResources(folderNameLabel, "folderNameLabel");
			folderNameLabel.BackColor = Color.Transparent;
			folderNameLabel.ForeColor = Color.FromArgb(79, 79, 79);
			folderNameLabel.Name = "folderNameLabel";
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			resources.ApplyResources(this, "$this");
			Controls.Add(libraryBrowserSplitter);
			Controls.Add(bottomPane);
			Controls.Add(headerPane);
			DoubleBuffered = true;
			Name = "PersistentLibraryViewImpl";
			searchContextMenuStrip.ResumeLayout(false);
			libraryBrowserSplitter.Panel1.ResumeLayout(false);
			libraryBrowserSplitter.Panel2.ResumeLayout(false);
			libraryBrowserSplitter.ResumeLayout(false);
			browserFlowLayoutPanel.ResumeLayout(false);
			bottomPane.ResumeLayout(false);
			thumbnailResizerPane.ResumeLayout(false);
			thumbTrackbarPane.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(trackBarPane)).EndInit();
			flowLayoutRightPanel.ResumeLayout(false);
			flowLayoutLeftPanel.ResumeLayout(false);
			leftPanel.ResumeLayout(false);
			headerPane.ResumeLayout(false);
			headerPane.PerformLayout();
			ResumeLayout(false);
		}
	}
}
