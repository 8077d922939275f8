/*
 * Draws its own list of CategoryItem entries, each shown with an optional image and a single line
 * of trimmed text. User painting is turned on, so OnPaint draws each item that meets the clip area
 * through Draw. Highlight colours depend on whether this control or any sibling has focus. WndProc
 * drops left-button presses and releases over disabled items, so those items cannot be selected.
 * On mouse move, a tooltip shows the full text of a path item when the text would not fit. Every
 * item must be a CategoryItem, because other types fail the casts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace LanviRo.Desktop.Controls
{
    public class PersistentLibraryListBox : ListBox
    {
        /// <summary>
        /// Win32 message ids for a left mouse button press and release, read in WndProc.
        /// </summary>
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        /// <summary>
        /// Pixel gaps: one before the image, one before the text, and one kept at the right edge of
        /// the text area.
        /// </summary>
        private const int TextXOffset = 4;
        private const int ImageXOffset = 4;
        public bool ShowToolTip { get; set; }

        [Category("Appearance"), Description("Text color when disabled"), Browsable(true), RefreshProperties(RefreshProperties.Repaint)]
        private Color disabledColor;

        /// <summary>
        /// Setting the colour repaints the control at once.
        /// </summary>
        public Color DisabledColor
        {
            get { return disabledColor; }
            set
            {
                disabledColor = value;
                this.Refresh();
            }
        }

        public PersistentLibraryListBox()
        {
            disabledColor = Color.Gray;

            // UserPaint routes all drawing through OnPaint, and double buffering avoids flicker.
            // UpdateStyles applies the new styles to the existing window.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            InitializeComponent();
        }

        [SuppressMessage("Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase")]
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        protected override void WndProc(ref Message m)
        {
            // Button messages over a disabled item are swallowed, so the base list box never sees
            // the click and the selection does not change. All other messages pass through.
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                    Point mousePointDown = Solbenex.Components.Common.CommonFunctions.PointFromLParam(m.LParam);
                    if (ProcessMouseMessage(mousePointDown))
                        base.WndProc(ref m);
                    break;

                case WM_LBUTTONUP:
                    Point mousePointUp = Solbenex.Components.Common.CommonFunctions.PointFromLParam(m.LParam);
                    if (ProcessMouseMessage(mousePointUp))
                        base.WndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Returns true, which lets the click through, when the point hits no item or when the hit
        /// item is enabled. IndexFromPoint gives -1 when no item is hit.
        /// </summary>
        private bool ProcessMouseMessage(Point mousePoint)
        {
            int index = IndexFromPoint(mousePoint);
            return (index == -1) || (index < 0) || (index >= this.Items.Count) || (((CategoryItem)this.Items[index]).Enabled);
        }

        /// <summary>
        /// Paints the item at e.Index. Parent must not be null, because focus is detected by
        /// scanning the parent's children, including this control. Selected items get white text on
        /// blue when any of those controls has focus, and the normal text on light grey otherwise.
        /// </summary>
        protected void Draw(DrawItemEventArgs e)
        {
            if (Items.Count > 0)
            {
                bool appHasFocus = false;
                foreach (Control control in Parent.Controls)
                {
                    if (control.Focused)
                    {
                        appHasFocus = true;
                        break;
                    }
                }

                Color foreColor, backColor;
                // The switch matches exact state values. OnPaint passes only Selected or Default,
                // so combined flags would fall to the default colours.
                switch (e.State)
                {
                    case DrawItemState.Selected:
                    case DrawItemState.Focus:
                    case DrawItemState.HotLight:
                        if (appHasFocus)
                        {
                            foreColor = Color.White;
                            backColor = Color.FromArgb(56, 117, 215);
                        }
                        else
                        {
                            foreColor = ForeColor;
                            backColor = Color.FromArgb(212, 212, 212);
                        }
                        break;
                    default:
                        foreColor = ForeColor;
                        backColor = BackColor;
                        break;
                }

                using (Brush backBrush = new SolidBrush(backColor))
                    e.Graphics.FillRectangle(backBrush, e.Bounds);
                
                CategoryItem item = (CategoryItem)Items[e.Index];
                int x = e.Bounds.X;

                if (item.Image != null)
                {
                    x += ImageXOffset;
                    
                    Image image = item.Image;
                    Size imageSize = image.Size;
                    // Centres the image vertically. For example, a row 20 high with a 16-pixel
                    // image gives 20/2 - 16/2 = 2 pixels from the top.
                    var imgRectangle = new Rectangle(x, e.Bounds.Y + (e.Bounds.Height / 2 - imageSize.Height / 2), imageSize.Width, imageSize.Height);
                    if (item.Enabled)
                        e.Graphics.DrawImage(image, imgRectangle);
                    else
                        ControlPaint.DrawImageDisabled(e.Graphics, image, imgRectangle.Left, imgRectangle.Top, Color.Transparent);

                    x += image.Size.Width;
                }
                
                x += TextXOffset;

                var drawFormat = new StringFormat(StringFormatFlags.NoWrap);
                // Path trimming keeps the end of a file path visible, while other text is cut at
                // the end with an ellipsis.
                drawFormat.Trimming = item.IsFilePath ? StringTrimming.EllipsisPath : StringTrimming.EllipsisCharacter;
                drawFormat.LineAlignment = StringAlignment.Center;

                // Text spans from x to the right edge less ImageXOffset. For example, with bounds
                // X 0, width 200 and a 16-pixel image, x = 4 + 16 + 4 = 24 and the width is 200 -
                // 28 = 172.
                var textRectangle = new RectangleF(x, e.Bounds.Y, e.Bounds.Width - (x + ImageXOffset), e.Bounds.Height);
                using (Brush foreBrush = new SolidBrush(foreColor))
                    e.Graphics.DrawString(item.Text, e.Font, foreBrush, textRectangle, drawFormat);
            }
        }

        /// <summary>
        /// Base painting is not called, so this loop is the only drawing. Only items that meet the
        /// clip rectangle are drawn, and selection is read according to the current SelectionMode.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var visibleRegion = new Region(e.ClipRectangle);

            if (Items.Count > 0)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    Rectangle itemRectangle = GetItemRectangle(i);
                    if (e.ClipRectangle.IntersectsWith(itemRectangle))
                    {
                        if ((SelectionMode == SelectionMode.One && SelectedIndex == i)
                        || (SelectionMode == SelectionMode.MultiSimple && SelectedIndices.Contains(i))
                        || (SelectionMode == SelectionMode.MultiExtended && SelectedIndices.Contains(i)))
                            Draw(new DrawItemEventArgs(e.Graphics, Font, itemRectangle, i, DrawItemState.Selected, ForeColor, BackColor));
                        else
                            Draw(new DrawItemEventArgs(e.Graphics, Font, itemRectangle, i, DrawItemState.Default, ForeColor, BackColor));
                        visibleRegion.Complement(itemRectangle);
                    }
                }
            }
        }

        /// <summary>
        /// Every item gets the control's fixed ItemHeight.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            e.ItemHeight = ItemHeight;
        }

        /// <summary>
        /// Invalidates every sibling under the same parent so that they repaint after a focus
        /// change.
        /// </summary>
        private void InvalidateOtherControls()
        {
            foreach (Control c in Parent.Controls)
            {
                if (c != this)
                    c.Invalidate();
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            InvalidateOtherControls();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            InvalidateOtherControls();
        }

#region toolTip

        /// <summary>
        /// Index of the item last under the mouse, with -1 for none. The tooltip is only
        /// re-measured when the pointer moves onto a different item.
        /// </summary>
        private int lastHoveredIndex = -1;

        private System.Windows.Forms.ToolTip toolTip;
        private System.ComponentModel.IContainer components;

        // Initialize members
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);

            this.SuspendLayout();
            this.MouseMove += new MouseEventHandler(PersistentLibraryListBox_MouseMove);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// For path items, compares the measured text width with the client width less both side
        /// gaps. It sets the full text as the tooltip when the text overflows and clears the
        /// tooltip otherwise. Leaving all items clears it as well.
        /// </summary>
        private void PersistentLibraryListBox_MouseMove(object sender, MouseEventArgs e)
        {
            int index = IndexFromPoint(new Point(e.X, e.Y));
            if (index >= 0 && index < Items.Count)
            {
                var item = (CategoryItem)Items[index];
                if (index != lastHoveredIndex && item.IsFilePath)
                {
                    using (Graphics graphics = this.CreateGraphics())
                    {
                        // Check if width of the string is greater then client rectangle width
                        if (graphics.MeasureString(item.Text, this.Font).Width > (this.ClientRectangle.Width - (ImageXOffset * 2)))
                            toolTip.SetToolTip(this, item.Text);
                        else
                            toolTip.SetToolTip(this, string.Empty);
                    }
                }
            }
            else
            {
                toolTip.SetToolTip(this, string.Empty);
            }

            lastHoveredIndex = index;
        }

#endregion
    }

    /// <summary>
    /// One list entry, read-only after construction. ToString returns Text, so the default list box
    /// display shows the label.
    /// </summary>
    public class CategoryItem
    {
        public string Text { get; private set; }

        public Image Image { get; private set; }

        public bool IsFilePath { get; private set; }

        // Whether the category is available
        public bool Enabled { get; private set; }

        public CategoryItem(string text, Image image, bool isFilePath, bool enabled)
        {
            Text = text;
            Image = image;
            IsFilePath = isFilePath;
            Enabled = enabled;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
