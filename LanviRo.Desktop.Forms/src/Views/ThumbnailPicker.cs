/*
 * Lets the user pick an image, zoom it and place a fixed-size crop frame over it, then builds a
 * bitmap of exactly the crop size. An image comes either from the constructor, shown on Load, or
 * from a file dialog through LoadImage. SetImage stores it, builds the scaled copy in SetSizes and
 * picks a starting zoom. Zoom, resizing, clicks and drags all go through SetSizes and
 * AdjustCropPosition, which keep the scaled copy, the scroll bars and the crop position in step
 * before repainting. Crop coordinates are relative to the visible panel, so Ok_Click adds the
 * scroll offsets when copying pixels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;

using FilterBuilder = LanviRo.Desktop.Controls.FilterBuilder;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
	public class ThumbnailPicker : DTDialogBase
	{
		/// <summary>
		/// Image handed to the constructor; it is applied only when the form loads.
		/// </summary>
		private Image mInitialImage;
		private Image mEditedImage;
		/// <summary>
		/// Unscaled source image. The dialog owns it and disposes it when SetImage replaces it,
		/// including an image that came through the constructor.
		/// </summary>
		private Image mImage;
		/// <summary>
		/// Copy of mImage scaled to the current zoom; every paint and the final crop read from this
		/// bitmap, never from mImage.
		/// </summary>
		private Bitmap mDrawnImage;
		/// <summary>
		/// Top-left of the crop frame in visible-panel coordinates; stays -1 until
		/// AdjustCropPosition first places it.
		/// </summary>
		private int mCropX = -1;
		private int mCropY = -1;
		private readonly int mCropWidth;
		private readonly int mCropHeight;

		private OpenFileDialog mOpenFileDialog;

		public ThumbnailPicker(Image initialImage, Size cropSize)
		{
			this.mCropWidth = cropSize.Width;
			this.mCropHeight = cropSize.Height;
			this.Title = Resources.UserProfileAvatarCaption; 

			InitializeComponent();

			mInitialImage = initialImage;

			imagePanel.Paint += this.PaintImage;

			CanMinimize = false;
			AllowResize = true;
			IsOwned = true;
		}

		private void PaintImage(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.LightGray, panel1.ClientRectangle);

			if (mDrawnImage != null)
			{
				Rectangle srcRect;
				if ((mDrawnImage.Width > imagePanel.Width) || (mDrawnImage.Height > imagePanel.Height))
				{
					srcRect = new Rectangle(horzScrollBar.Value, vertScrollBar.Value, imagePanel.Width, imagePanel.Height);
					e.Graphics.DrawImage(mDrawnImage, 0, 0, srcRect, GraphicsUnit.Pixel);
				}
				else
				{
					e.Graphics.DrawImage(mDrawnImage, 0, 0);
				}

				Rectangle cropRect = this.GetCropRectangle();
				cropRect.Offset(imagePanel.Location);
		
				using (Pen pen = new Pen(Color.Red, 3))
				{
					pen.StartCap = pen.EndCap = LineCap.Triangle;
					pen.Alignment = PenAlignment.Outset;
					e.Graphics.DrawRectangle(pen, cropRect);
				}
				
				// The clip excludes the crop frame, so the translucent fill darkens everything
				// except the chosen area.
				e.Graphics.ExcludeClip(cropRect);
				using (SolidBrush blackBrush = new SolidBrush(Color.FromArgb(100, 0, 0, 0)))
				{
					e.Graphics.FillRectangle(blackBrush, this.ClientRectangle);
				}
			}
		}

		public ThumbnailPicker(Size cropSize) 
			: this(null, cropSize)
		{
		}

		/// <summary>
		/// The file dialog runs first; if the user cancels it or no image loads, this form is never
		/// shown and Cancel is returned.
		/// </summary>
		public DialogResult MyShowDialog()
		{
			if (LoadImage())
				return ShowModal();
			else
				return DialogResult.Cancel;
		}

		public Image EditedImage
		{
			get { return mEditedImage; }
		}

		/// <summary>
		/// Wired to Load in InitializeComponent, so a constructor image is in place before the form
		/// first appears.
		/// </summary>
		private void ThumbnailPicker_Shown(object sender, EventArgs e)
		{
			if (mInitialImage != null)
				this.SetImage(mInitialImage);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle imagePanelRect = new Rectangle(imagePanel.Left, imagePanel.Top, imagePanel.Width, imagePanel.Height);
			// Clipping to the panel's bounds keeps the image and the dark overlay off the bottom
			// controls.
			e.Graphics.Clip = new Region(imagePanelRect);
			e.Graphics.FillRectangle(Brushes.LightGray, imagePanelRect);

			if (mDrawnImage != null)
			{
				Rectangle srcRect;
				// When the scaled image is larger than the panel in either direction, only the
				// panel-sized window starting at the scroll values is drawn; otherwise the whole
				// image is drawn at the panel's corner.
				if ((mDrawnImage.Width > imagePanel.Width) || (mDrawnImage.Height > imagePanel.Height))
				{
					srcRect = new Rectangle(horzScrollBar.Value, vertScrollBar.Value, imagePanel.Width, imagePanel.Height);
					e.Graphics.DrawImage(mDrawnImage, imagePanel.Left, imagePanel.Top, srcRect, GraphicsUnit.Pixel);
				}
				else
				{
					e.Graphics.DrawImage(mDrawnImage, imagePanel.Left, imagePanel.Top);
				}

				Rectangle cropRect = this.GetCropRectangle();
				cropRect.Offset(imagePanel.Location);

				using (Pen pen = new Pen(Color.Red, 3))
				{
					pen.StartCap = pen.EndCap = LineCap.Triangle;
					pen.Alignment = PenAlignment.Outset;
					e.Graphics.DrawRectangle(pen, cropRect);
				}

				// Draws the frame first, then excludes it from the clip, so the alpha-100 black
				// fill shades only the area outside the crop.
				e.Graphics.ExcludeClip(cropRect);
				using (SolidBrush blackBrush = new SolidBrush(Color.FromArgb(100, 0, 0, 0)))
				{
					e.Graphics.FillRectangle(blackBrush, imagePanelRect);
				}
			}
		}

		private void LoadImageBtn_Click(object sender, EventArgs e)
		{
			this.LoadImage();
		}

		private void FileOkHandler(object sender, CancelEventArgs e)
		{
			// Starts from a cancelled state, so the file dialog stays open unless the chosen file
			// actually loads as an image.
			e.Cancel = true;
			if (!String.IsNullOrEmpty(mOpenFileDialog.FileName))
			{
				try
				{
					using (Image testImage = Image.FromFile(mOpenFileDialog.FileName))
					{ }
					e.Cancel = false;
				}
				catch (OutOfMemoryException)
				{
					MessageBox.Show(String.Format("{0} is not a valid Image File", mOpenFileDialog.FileName), "LanviRo", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			this.mEditedImage = new Bitmap(mCropWidth, mCropHeight);
			using (Graphics g = Graphics.FromImage(mEditedImage))
			{				
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			
				// Turns panel coordinates into scaled-image coordinates: a frame at (50,40) with
				// the horizontal bar at 120 copies from (170,40).
				int srcX = mCropX;
				if (horzScrollBar.Enabled)
					srcX += horzScrollBar.Value;
				int srcY = mCropY;
				if (vertScrollBar.Enabled)
					srcY += vertScrollBar.Value;

				g.DrawImage(mDrawnImage, 0, 0, new Rectangle(srcX, srcY, mCropWidth, mCropHeight), GraphicsUnit.Pixel);
			}

			// Round-trips the result through PNG; the stream stays open because an Image created
			// from a stream needs it for its lifetime.
			System.IO.MemoryStream imageStream = new System.IO.MemoryStream();
			mEditedImage.Save(imageStream, ImageFormat.Png);
			imageStream.Position = 0;
			mEditedImage = Image.FromStream(imageStream);
		}

		private void zoomTrackbar_ValueChanged(object sender, EventArgs e)
		{
			this.SetSizes();
			this.AdjustCropPosition(mCropX, mCropY);

			this.UpdateZoomFactorText();
		}

		private void ThumbnailPicker_SizeChanged(object sender, EventArgs e)
		{
			if (mDrawnImage != null)
			{
				this.SetSizes();
				this.AdjustCropPosition(mCropX, mCropY);
			}
		}

		private void ThumbnailPicker_MouseClick(object sender, MouseEventArgs e)
		{
			// While a drag is active (MouseDown inside the frame), the click does not re-centre
			// the frame.
			if (!mTrackingMouse && ((e.X < imagePanel.Width) && (e.Y < imagePanel.Height)))
			{
				// Centres the frame on the click: with a 96 px crop, a click at x=200 gives cropX
				// 152; clicks near the edge clamp to 0.
				int cropX = Math.Max(0, e.X - mCropWidth / 2);
				int cropY = Math.Max(0, e.Y - mCropHeight / 2);
				this.AdjustCropPosition(cropX, cropY);
			}
		}
        
		bool mTrackingMouse;
		Point mMouseDownRelativePoint;
		private void ThumbnailPicker_MouseMove(object sender, MouseEventArgs e)
		{
			if (mTrackingMouse)
			{
				int newX = e.X + mMouseDownRelativePoint.X;
				int newY = e.Y + mMouseDownRelativePoint.Y;
				this.AdjustCropPosition(newX, newY);
			}
			else
			{
				this.Cursor = this.PtInCropRect(e.Location) ? Cursors.Hand : Cursors.Arrow;
			}
		}

		private void ThumbnailPicker_MouseDown(object sender, MouseEventArgs e)
		{
			if (this.PtInCropRect(e.Location))
			{
				mTrackingMouse = true;
				// Stores the offset from the pointer to the frame corner, so MouseMove can shift
				// the frame without jumping it under the cursor.
				mMouseDownRelativePoint = new Point(mCropX - e.X, mCropY - e.Y);
			}
		}

		private void ThumbnailPicker_MouseUp(object sender, MouseEventArgs e)
		{
			mTrackingMouse = false;
		}
		
		private void ImagedScrolled(object sender, ScrollEventArgs e)
		{
			Refresh();
		}

		private void SetImage(Image image)
		{
			if (mImage != null)
				mImage.Dispose();

			this.mImage = image;
			this.Ok.Enabled = true;
			zoomTrackbar.Enabled = true;
			// SetSizes runs before InitZoomTrackbar, because setting the trackbar value only
			// triggers another rescale through ValueChanged when the value actually changes.
			this.SetSizes();
			this.InitZoomTrackbar(mImage, imagePanel.Width, imagePanel.Height);
			Refresh();
		}

		private void InitZoomTrackbar(Image image, int panelWidth, int panelHeight)
		{
			// The smallest zoom keeps the scaled image at least as large as the crop. Example:
			// crop 96x96 and image 480x320 give 20 and 30, so the minimum is 30 and the maximum is
			// 230.
			int minZoomForWidth = 100 * mCropWidth / image.Width;
			int minZoomForHeight = 100 * mCropHeight / image.Height;

			zoomTrackbar.Minimum = Math.Max(minZoomForHeight, minZoomForWidth);
			zoomTrackbar.Maximum = zoomTrackbar.Minimum + 200;

			// The starting zoom fits the whole image in the panel, clamped to the trackbar range.
			// Example: a 400x300 panel with the same image gives 83 and 93, so the value is 83.
			int maxZoomForWidth = 100 * panelWidth / image.Width;
			int maxZoomForHeight = 100 * panelHeight / image.Height;

			zoomTrackbar.Value = Math.Max(zoomTrackbar.Minimum, Math.Min(zoomTrackbar.Maximum, Math.Min(maxZoomForHeight, maxZoomForWidth)));

			this.UpdateZoomFactorText();
		}

		private void SetSizes()
		{
            if (mDrawnImage != null)
			    mDrawnImage.Dispose();
			
            // Rounds up, so a fractional scaled size never loses its last row or column.
            mDrawnImage = new Bitmap(
				mImage,
				(int)Math.Ceiling(mImage.Width * 0.01 * zoomTrackbar.Value),
				(int)Math.Ceiling(mImage.Height * 0.01 * zoomTrackbar.Value));

			// Scrolling is enabled only when the scaled image overflows the panel. The highest
			// reachable Value is the overflow, so Value plus the panel size stays inside the image.
			// Example: 1000 px image, 400 px panel gives an overflow of 600, SmallChange 30,
			// LargeChange 120.
			this.horzScrollBar.Enabled = mDrawnImage.Width > imagePanel.Width;
			if (horzScrollBar.Enabled)
			{				
				int horzOverflow = Math.Max(0, mDrawnImage.Width - imagePanel.Width);
				int horzLargeChange = Math.Max(1, horzOverflow / 5);
				horzScrollBar.Maximum = horzOverflow + horzLargeChange - 1;
				horzScrollBar.SmallChange = horzOverflow / 20;
				horzScrollBar.LargeChange = horzLargeChange;
				// Clamps the old scroll position when zooming out shrinks the overflow.
				horzScrollBar.Value = Math.Min(horzScrollBar.Value, horzOverflow);
			}

			this.vertScrollBar.Enabled = mDrawnImage.Height > imagePanel.Height;
			if (vertScrollBar.Enabled)
			{
				int vertOverflow = Math.Max(0, mDrawnImage.Height - imagePanel.Height);
				int vertLargeChange = Math.Max(1, vertOverflow / 5);
				vertScrollBar.Maximum = vertOverflow + vertLargeChange - 1;
				vertScrollBar.SmallChange = vertOverflow / 20;
				vertScrollBar.LargeChange = vertLargeChange;
				vertScrollBar.Value = Math.Min(vertScrollBar.Value, vertOverflow);
			}

			this.Invalidate();
		}

		private bool LoadImage()
		{
			bool isOK = false;
			this.mOpenFileDialog = this.CreateOpenFileDialog();
			try
			{
				if (mOpenFileDialog.ShowDialog() == DialogResult.OK)
				{
					// Copies the file into memory so that the image does not depend on the file.
					// On success the stream is left open for the image's lifetime; it is closed
					// only if loading failed.
					System.IO.MemoryStream imageStream = null;
					try
					{
						using (Image image = Image.FromFile(mOpenFileDialog.FileName))
						{
							imageStream = new System.IO.MemoryStream();
							image.Save(imageStream, image.RawFormat);
							imageStream.Position = 0;
							SetImage(Image.FromStream(imageStream));
							isOK = true;
						}
					}
					finally
					{
						if (imageStream != null && !isOK)
							imageStream.Close();
					}
				}
			}
			finally
			{
				// FileOkHandler reads this field, so it must stay set for the whole ShowDialog
				// call; it is cleared only after the dialog has been disposed.
				mOpenFileDialog.Dispose();
				mOpenFileDialog = null;
			}

			return isOK;
		}

		private OpenFileDialog CreateOpenFileDialog()
		{
			List<FilterBuilder.Info> infos = new List<FilterBuilder.Info>();
			List<string> allImageExts = new List<string>();
			// Only encoders for these five formats add extensions; each semicolon-separated
			// pattern is lower-cased and also added to a combined entry.
			List<Guid> allowedGuids = new List<Guid>(new Guid[] {
				ImageFormat.Bmp.Guid,
				ImageFormat.Gif.Guid,
				ImageFormat.Jpeg.Guid,
				ImageFormat.Png.Guid,
				ImageFormat.Tiff.Guid } );

			foreach (ImageCodecInfo imageInfo in ImageCodecInfo.GetImageEncoders())
			{
				if (allowedGuids.Contains(imageInfo.FormatID))
				{
					List<string> filterStrings = new List<string>();
					foreach (string filterString in imageInfo.FilenameExtension.Split(new char[] {';'}))
					{
						string extension = filterString.ToLower(CultureInfo.CurrentCulture);
						filterStrings.Add(extension);
						allImageExts.Add(extension);
					}
					infos.Add(new FilterBuilder.Info(imageInfo.FormatID, 
							imageInfo.FormatDescription, 
							filterStrings.ToArray()));
				}
			}

			// The combined entry is added before the per-format entries, so it is listed first.
			FilterBuilder.Info allImagesInfo = new FilterBuilder.Info(Guid.NewGuid(), "All Image Files", allImageExts.ToArray());
			FilterBuilder filterBuilder = new FilterBuilder();
			filterBuilder.Add(allImagesInfo);
			filterBuilder.Add(infos.ToArray());

			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = filterBuilder.MakeFilter();
			openFileDialog.FilterIndex = 0;
			openFileDialog.FileOk += new CancelEventHandler(this.FileOkHandler);
			
			return openFileDialog;
		}

		/// <summary>
		/// Update the zoom factor text
		/// </summary>
		private void UpdateZoomFactorText()
		{
			this.zoomFactorLabel.Text = zoomTrackbar.Value.ToString() + "%";
		}

		private void AdjustCropPosition(int newCropX, int newCropY)
		{
			// Keeps the frame inside the part of the image that is visible. Example: drawn width
			// 300, panel 400, crop 96; a request at x=250 moves to 204, and a negative x becomes
			// 0.
			int maxWidth = Math.Min(mDrawnImage.Width, imagePanel.Width);
			if (newCropX + mCropWidth > maxWidth)
				this.mCropX = maxWidth - mCropWidth;
			else
				this.mCropX = Math.Max(0, newCropX);
			
			int maxHeight = Math.Min(mDrawnImage.Height, imagePanel.Height);
			if (newCropY + mCropHeight > maxHeight)
				this.mCropY = maxHeight - mCropHeight;
			else
				this.mCropY = Math.Max(0, newCropY);

			// Refresh repaints immediately, so dragging shows the new frame at once.
			Refresh();
		}

		private Rectangle GetCropRectangle()
		{
			return new Rectangle(this.mCropX, this.mCropY, this.mCropWidth, this.mCropHeight);
		}

		private bool PtInCropRect(Point pt)
		{
			return GetCropRectangle().Contains(pt);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private IContainer components;
		internal VScrollBar vertScrollBar;
		internal HScrollBar horzScrollBar;
		internal LanviRo.Desktop.Controls.ExtendedPanel imagePanel;
		private TableLayoutPanel tableLayoutPanel1;
		internal System.Windows.Forms.Button Cancel;
		internal System.Windows.Forms.Button Ok;
		private TableLayoutPanel tableLayoutPanel2;
		internal Label zoomFactorLabel;
		internal TrackBar zoomTrackbar;
		internal Button LoadImageBtn;
		private System.Windows.Forms.Panel pnlBottomControls;
		private TableLayoutPanel panel1;

		/// <summary>
		/// Scroll bars start at Maximum 0, and the zoom range 1–200 stays until InitZoomTrackbar
		/// sets real bounds; Ok returns DialogResult.OK after Ok_Click has run.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailPicker));
			this.imagePanel = new LanviRo.Desktop.Controls.ExtendedPanel();
			this.vertScrollBar = new System.Windows.Forms.VScrollBar();
			this.horzScrollBar = new System.Windows.Forms.HScrollBar();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.Ok = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.zoomFactorLabel = new System.Windows.Forms.Label();
			this.zoomTrackbar = new System.Windows.Forms.TrackBar();
			this.LoadImageBtn = new System.Windows.Forms.Button();
			this.pnlBottomControls = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackbar)).BeginInit();
			this.pnlBottomControls.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// imagePanel
			// 
			resources.ApplyResources(this.imagePanel, "imagePanel");
			this.imagePanel.Name = "imagePanel";
			this.imagePanel.MouseMove += new MouseEventHandler(ThumbnailPicker_MouseMove);
			this.imagePanel.MouseClick += new MouseEventHandler(this.ThumbnailPicker_MouseClick);
			this.imagePanel.MouseDown += new MouseEventHandler(this.ThumbnailPicker_MouseDown);
			this.imagePanel.MouseUp += new MouseEventHandler(this.ThumbnailPicker_MouseUp);
			// 
			// vertScrollBar
			// 
			resources.ApplyResources(this.vertScrollBar, "vertScrollBar");
			this.vertScrollBar.LargeChange = 1;
			this.vertScrollBar.Maximum = 0;
			this.vertScrollBar.Name = "vertScrollBar";
			this.vertScrollBar.Scroll += new ScrollEventHandler(this.ImagedScrolled);
			// 
			// horzScrollBar
			// 
			resources.ApplyResources(this.horzScrollBar, "horzScrollBar");
			this.horzScrollBar.LargeChange = 1;
			this.horzScrollBar.Maximum = 0;
			this.horzScrollBar.Name = "horzScrollBar";
			this.horzScrollBar.Scroll += new ScrollEventHandler(this.ImagedScrolled);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.Ok, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.Cancel, 1, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// Ok
			// 
			resources.ApplyResources(this.Ok, "Ok");
			this.Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Ok.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.Ok.Name = "Ok";
			this.Ok.UseVisualStyleBackColor = true;
			this.Ok.Click += new System.EventHandler(this.Ok_Click);
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.zoomFactorLabel, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.zoomTrackbar, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.LoadImageBtn, 2, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// zoomFactorLabel
			// 
			resources.ApplyResources(this.zoomFactorLabel, "zoomFactorLabel");
			this.zoomFactorLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.zoomFactorLabel.Name = "zoomFactorLabel";
			// 
			// zoomTrackbar
			// 
			resources.ApplyResources(this.zoomTrackbar, "zoomTrackbar");
			this.zoomTrackbar.Maximum = 200;
			this.zoomTrackbar.Minimum = 1;
			this.zoomTrackbar.Name = "zoomTrackbar";
			this.zoomTrackbar.TickFrequency = 10;
			this.zoomTrackbar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.zoomTrackbar.Value = 100;
			this.zoomTrackbar.ValueChanged += new System.EventHandler(this.zoomTrackbar_ValueChanged);
			// 
			// LoadImageBtn
			// 
			resources.ApplyResources(this.LoadImageBtn, "LoadImageBtn");
			this.LoadImageBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.LoadImageBtn.Name = "LoadImageBtn";
			this.LoadImageBtn.UseVisualStyleBackColor = true;
			this.LoadImageBtn.Click += new System.EventHandler(this.LoadImageBtn_Click);
			// 
			// pnlBottomControls
			// 
			resources.ApplyResources(this.pnlBottomControls, "pnlBottomControls");
			this.pnlBottomControls.BackColor = System.Drawing.SystemColors.Control;
			this.pnlBottomControls.Controls.Add(this.tableLayoutPanel2);
			this.pnlBottomControls.Controls.Add(this.tableLayoutPanel1);
			this.pnlBottomControls.Name = "pnlBottomControls";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.horzScrollBar, 0, 1);
			this.panel1.Controls.Add(this.vertScrollBar, 1, 0);
			this.panel1.Controls.Add(this.imagePanel, 0, 0);
			this.panel1.Name = "panel1";
			// 
			// ThumbnailPicker
			// 
			this.AcceptButton = this.Ok;
			this.AllowResize = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.pnlBottomControls);
			this.MinimumSize = new System.Drawing.Size(300, 313);
			this.Name = "ThumbnailPicker";
			this.Load += new System.EventHandler(this.ThumbnailPicker_Shown);
			this.SizeChanged += new System.EventHandler(this.ThumbnailPicker_SizeChanged);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackbar)).EndInit();
			this.pnlBottomControls.ResumeLayout(false);
			this.pnlBottomControls.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
