/*
 * Shows a list of friends as a scrolling table with one row per friend, a bold name over a grey
 * id, and a tick image that the user clicks to select or unselect that friend. AddRange rebuilds
 * the table, marks friends as selected by matching "DisplayName<Id>" against the given text, and
 * keeps the list that row indexes point into. Painting and clicks both use the row index as the
 * index into that list. Each click flips the friend's Selected flag, raises Selected or
 * Unselected, and repaints. Thumbnails are cached by friend id until ClearAll disposes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Views
{
    public partial class FriendPicker : UserControl, IFriendPicker
    {
        #region private data

        /// <summary>
        /// Created anew by every AddRange call and disposed by Clear, so it is null before the
        /// first AddRange and after ClearAll.
        /// </summary>
        private ExtendedTableLayoutPanel friendSelectorTable;
        /// <summary>
        /// Row i of the table paints and toggles sourceFriendsList[i], so this list and the table's
        /// rows must stay the same length and order.
        /// </summary>
        private IList<ISourceFriend> sourceFriendsList;

        // A cache for the thumbnail of each friend, indexed by their id.
        // Rather than re-creating the thumbnail image for each friend
        // each time 'Refresh' is called, it is stored in a dictionary.
        private readonly Dictionary<string, Image> friendThumbnailList = new Dictionary<string, Image>();

        /// <summary>
        /// Float because RowStyle takes a float height. The mouse handler adds these heights
        /// together to find which row was clicked.
        /// </summary>
        private const float RowHeight = 55;
        /// <summary>
        /// Same value as RowHeight but as an int, for pixel drawing. The row shading and text
        /// rectangles use this rather than the cell height.
        /// </summary>
        private const int AvailableRowHeight = 55;
        private const int ThumbnailColumnWidth = 60;
        private const int LastColumnWidth = 25;
        private const int SelectedUnselectedImagesSize = 20;
        private const int NameTopMargin = 10;
        private const int SelectedUnSelectedTopMargin = 17;

        /// <summary>
        /// Fill colour for odd-numbered rows, giving the list alternating bands.
        /// </summary>
        readonly Color AlternateRowColor = Color.FromArgb(237, 237, 237);
        readonly Size DefaultThumbnailSize = new Size(40, 40);
        readonly Color EmailTextColor = Color.FromArgb(64, 64, 64);

        #endregion
        #region event handlers

        /// <summary>
        /// Raised after a click has turned a friend's Selected flag on. The args carry that friend.
        /// </summary>
        public event EventHandler<SourceFriendEventArgs> Selected;

        /// <summary>
        /// Raised after a click has turned a friend's Selected flag off.
        /// </summary>
        public event EventHandler<SourceFriendEventArgs> Unselected;

        #endregion
        #region constructor/destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FriendPicker"/> class.
        /// </summary>
        public FriendPicker()
        {
            // Double buffering keeps the whole control from flickering, since every click calls
            // Refresh and repaints it.
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            InitializeComponent();
        }

        #endregion
        #region public functions to interact with the control

        /// <summary>
        /// Clears all friends.
        /// </summary>
        public void ClearAll()
        {
            // The cache owns these images, so they are disposed before the entries are dropped.
            foreach (var item in friendThumbnailList)
                item.Value.Dispose();

            friendThumbnailList.Clear();
            // Removes the table as well, so the control is empty until the next AddRange.
            Clear();
        }

        /// <summary>
        /// Adds the friends and updates the status of the friends.
        /// </summary>
        /// <param name="sourceFriends">The source friends.</param>
        /// <param name="selectedFriends">The selected friends.</param>
        public void AddRange(IList<ISourceFriend> sourceFriends, string selectedFriends)
        {
            // Any earlier table is removed first, so repeated calls do not stack tables. The
            // thumbnail cache is kept, keyed by id, across these calls.
            Clear();

            CreateFriendSelectorTable();

            // One row per friend; the row styles added in the loop give each row a fixed height.
            friendSelectorTable.RowCount += sourceFriends.Count;
            sourceFriendsList = sourceFriends;

            // selectedFriends must not be null, because Trim is called on it for every friend. An
            // empty or blank string leaves every friend unselected.
            for (int loopTo = sourceFriends.Count, i = 0; loopTo > i; i++)
            {
                // Reset first so that a friend stays unselected unless it is found in
                // selectedFriends.
                sourceFriends[i].Selected = false;
                if (!string.IsNullOrEmpty(selectedFriends.Trim()))
                {
                    // A friend with display name "Ann" and id "a1" is looked for as the text
                    // "Ann<a1>" anywhere inside selectedFriends.
                    string pipeFormattedFriend = string.Format(CultureInfo.CurrentCulture, "{0}<{1}>",
                        sourceFriends[i].DisplayName, sourceFriends[i].Id);
                    if (selectedFriends.IndexOf(pipeFormattedFriend, System.StringComparison.CurrentCulture) != -1)
                    {
                        sourceFriends[i].Selected = true;
                    }
                }

                friendSelectorTable.RowStyles.Add(new RowStyle(SizeType.Absolute, RowHeight));
            }
            // Focuses the new table, so it can take mouse-wheel scrolling at once.
            friendSelectorTable.Select();
        }

        #endregion
        #region private functions

        /// <summary>
        /// Creates the friend selector table.
        /// </summary>
        private void CreateFriendSelectorTable()
        {
            friendSelectorTable = new ExtendedTableLayoutPanel();
            friendSelectorTable.BackColor = Color.White;
            friendSelectorTable.AutoScroll = true;
            friendSelectorTable.ColumnCount = 1;
            // Only one column is used; its width leaves 20 pixels for the scroll bar.
            friendSelectorTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, Width - SelectedUnselectedImagesSize));
            // Placed 2 pixels from the left and made 2 pixels narrower, so it fits inside the
            // control.
            friendSelectorTable.Location = new System.Drawing.Point(2, 0);
            friendSelectorTable.Name = "friendSelectorTable";
            friendSelectorTable.Size = new System.Drawing.Size(Width - 2, Height);
            friendSelectorTable.CellPaint += friendSelectorTable_CellPaint;
            // These handlers are removed again in Clear before the table is disposed.
            friendSelectorTable.MouseUp += new MouseEventHandler(friendSelectorTable_MouseUp);
            friendSelectorTable.MouseDown += new MouseEventHandler(friendSelectorTable_MouseDown);
            friendSelectorTable.Padding = new System.Windows.Forms.Padding(1, 0, 1, 4);
            Controls.Add(friendSelectorTable);
        }

        /// <summary>
        /// Handles the MouseDown event of the friendSelectorTable control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        void friendSelectorTable_MouseDown(object sender, MouseEventArgs e)
        {
            // Focuses the table when it is pressed, as AddRange does after loading.
            friendSelectorTable.Select();
        }

        /// <summary>
        /// Handles the MouseUp event of the friendSelectorTable control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void friendSelectorTable_MouseUp(object sender, MouseEventArgs e)
        {
            // Finds the clicked row by adding up row heights until they reach the click's position
            // in the scrolled content. For example, with 55-pixel rows, a click at Y=70 with the
            // scroll at 50 gives y=120; totals 55 and 110 are passed and row 2 is toggled. A click
            // below the last row matches nothing and changes nothing.
            float totalHeight = 0;
            for (int row = 0; row < friendSelectorTable.RowCount; row++)
            {
                totalHeight += friendSelectorTable.RowStyles[row].Height;
                int y = e.Location.Y + friendSelectorTable.VerticalScroll.Value;
                if (y <= totalHeight)
                {
                    sourceFriendsList[row].Selected = !sourceFriendsList[row].Selected;
                    if (sourceFriendsList[row].Selected)
                    {
                        if (Selected != null)
                        {
                            Selected(null, new SourceFriendEventArgs(sourceFriendsList[row]));
                        }
                    }
                    else if (Unselected != null)
                    {
                        Unselected(null, new SourceFriendEventArgs(sourceFriendsList[row]));
                    }

                    // Repaints so the tick image shows the new state; the loop ends at the first
                    // matching row.
                    Refresh();
                    break;
                }
            }
        }

        /// <summary>
        /// Handles the CellPaint event of the friendSelectorTable control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TableLayoutCellPaintEventArgs"/> instance containing the event data.</param>
        private void friendSelectorTable_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            // Odd rows (1, 3, 5…) are shaded; even rows keep the white table background.
            if (e.Row % 2 != 0)
            {
                using (SolidBrush alternateRowBrush = new SolidBrush(AlternateRowColor))
                {
                    e.Graphics.FillRectangle(alternateRowBrush, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width,
                        AvailableRowHeight);
                }
            }

            {
                // False means no thumbnail column is kept, so the text starts at the cell's left
                // edge and DrawFriendThumbnail is not called here.
                bool friendThumbnailExists = false;
                DrawDisplayInformation(e, friendThumbnailExists);
                DrawSelectionImage(e);
            }
        }

        /// <summary>
        /// Draws the friend thumbnail.
        /// </summary>
        /// <param name="e">The <see cref="TableLayoutCellPaintEventArgs"/> instance containing the event data.</param>
        private bool DrawFriendThumbnail(TableLayoutCellPaintEventArgs e)
        {
            // Resizes the image with CommonFunctions.ConvertToNewDimension and centres it in a
            // 60×55 area. A 40×30 result is drawn 10 pixels in and 12 down. Returns whether an
            // image was found.
            Image friendThumbail = GetFriendThumbnail(e.Row);
            if (friendThumbail != null)
            {
                Size newThumbnailsize = CommonFunctions.ConvertToNewDimension(friendThumbail.Size, DefaultThumbnailSize);

                int offSetX = (ThumbnailColumnWidth - newThumbnailsize.Width) / 2;
                int offSetY = (AvailableRowHeight - newThumbnailsize.Height) / 2;

                using (Image img = new Bitmap(friendThumbail, newThumbnailsize))
                {
                    e.Graphics.DrawImage(img, e.CellBounds.X + offSetX, e.CellBounds.Y + offSetY);
                }
            }

            return (friendThumbail != null);
        }

        /// <summary>
        /// Gets the friend thumbnail.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private Image GetFriendThumbnail(int rowIndex)
        {
            // Uses the friend's id as the cache key, so friends with the same id share one image.
            if (friendThumbnailList.ContainsKey(sourceFriendsList[rowIndex].Id))
            {
                return friendThumbnailList[sourceFriendsList[rowIndex].Id];
            }

            // Only images that are not null are cached; a friend with no thumbnail calls
            // Thumbnail() again on every paint.
            Image friendThumbail = sourceFriendsList[rowIndex].Thumbnail();
            if (friendThumbail != null)
            {
                friendThumbnailList.Add(sourceFriendsList[rowIndex].Id, friendThumbail);
            }

            return friendThumbail;
        }

        /// <summary>
        /// Draws the display information.
        /// </summary>
        /// <param name="e">The <see cref="TableLayoutCellPaintEventArgs"/> instance containing the event data.</param>
        private void DrawDisplayInformation(TableLayoutCellPaintEventArgs e, bool friendThumbnailExists)
        {
            // The id line sits 3 pixels below the name line. With a 13-pixel font it starts 26
            // pixels down the row.
            int emailTopMargin = NameTopMargin + Font.Height + 3;
            int xStartPosition = 2;
            int cellWidth;
            // Leaves 25 pixels on the right for the tick image, plus the 2-pixel left indent. A
            // 231-pixel cell leaves 204 pixels for text. A thumbnail would take a further 60
            // pixels off and move the text right.
            cellWidth = e.CellBounds.Width - (LastColumnWidth + xStartPosition);
            if (friendThumbnailExists)
            {
                xStartPosition += ThumbnailColumnWidth;
                cellWidth -= ThumbnailColumnWidth;
            }

            // With a display name, the name is drawn bold in black and the id in grey below it.
            // Text that is too long ends in an ellipsis.
            if (!string.IsNullOrEmpty(sourceFriendsList[e.Row].DisplayName))
            {
                var textDimensions = new Rectangle(xStartPosition, e.CellBounds.Y + NameTopMargin, cellWidth,
                    (AvailableRowHeight));
                using (Font nameFont = new Font(Font.FontFamily, 9, FontStyle.Bold))
                {
                    TextRenderer.DrawText(e.Graphics, sourceFriendsList[e.Row].DisplayName, nameFont, textDimensions,
                        Color.Black, TextFormatFlags.EndEllipsis);
                }

                textDimensions = new Rectangle(xStartPosition, e.CellBounds.Y + emailTopMargin, cellWidth,
                    (AvailableRowHeight));
                using (Font emailFont = new Font(Font.FontFamily, 9))
                {
                    TextRenderer.DrawText(e.Graphics, sourceFriendsList[e.Row].Id, emailFont, textDimensions,
                        EmailTextColor, TextFormatFlags.EndEllipsis);
                }
            }
            else
            {
                // Without a display name, only the id is drawn, in bold grey, 18 pixels down so
                // that it sits near the middle of the row.
                var textDimensions = new Rectangle(xStartPosition, e.CellBounds.Y + 18, cellWidth,
                    (AvailableRowHeight));
                using (Font nameFont = new Font(Font.FontFamily, 9, FontStyle.Bold))
                {
                    TextRenderer.DrawText(e.Graphics, sourceFriendsList[e.Row].Id, nameFont, textDimensions,
                        EmailTextColor, TextFormatFlags.EndEllipsis);
                }
            }
        }

        /// <summary>
        /// Draws the selection image.
        /// </summary>
        /// <param name="e">The <see cref="TableLayoutCellPaintEventArgs"/> instance containing the event data.</param>
        private void DrawSelectionImage(TableLayoutCellPaintEventArgs e)
        {
            int yStartPosition;
            int xStartPosition;
            // The 20×20 tick sits 17 pixels down the row and 25 pixels from the cell's right edge.
            // In a 231-pixel-wide cell it starts at x=206.
            yStartPosition = e.CellBounds.Y + SelectedUnSelectedTopMargin;
            xStartPosition = e.CellBounds.Width - LastColumnWidth;
            Rectangle imageRectangle = new Rectangle(xStartPosition, yStartPosition, SelectedUnselectedImagesSize,
                SelectedUnselectedImagesSize);
            if (sourceFriendsList[e.Row].Selected)
            {
                // The image is taken from the resources on each paint and disposed once it has
                // been drawn.
                using (Image selectedImage = Resources.FriendSelected)
                {
                    e.Graphics.DrawImage(selectedImage, imageRectangle);
                }
            }
            else
            {
                using (Image notSelectedImage = Resources.FriendNotSelected)
                {
                    e.Graphics.DrawImage(notSelectedImage, imageRectangle);
                }
            }
        }

        /// <summary>
        /// Removes and disposes the friend selector table.
        /// </summary>
        private void Clear()
        {
            // Does nothing when no table exists, so ClearAll can run before any AddRange.
            if (friendSelectorTable != null)
            {
                // Handlers are detached before the table is disposed, so no paint or click reaches
                // this control during teardown.
                friendSelectorTable.CellPaint -= friendSelectorTable_CellPaint;
                friendSelectorTable.MouseUp -= friendSelectorTable_MouseUp;
                friendSelectorTable.MouseDown -= friendSelectorTable_MouseDown;
                friendSelectorTable.RowStyles.Clear();
                friendSelectorTable.Dispose();
                friendSelectorTable = null;
            }
        }
        #endregion
    }
}
