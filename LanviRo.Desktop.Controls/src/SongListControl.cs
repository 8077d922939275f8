/*
 * Shows a list of tracks in a grid bound to a sortable list and turns clicks on its cells into
 * buy, album and preview events for the host. The host calls ShowSearchResults first; it numbers
 * the tracks from a starting value, binds them to the columns, and sizes the control so every row
 * fits without scrolling. After that, UpdateTrackDisplay, ClearTrackDisplay and SetPlaybackStatus
 * push purchase and playback state into static members of BuyButtonCell and AudioControlCell,
 * keyed by track sequence number, and then repaint the grid. Mouse movement highlights the row
 * under the cursor and shows a hand cursor over album targets. The highlight index and the cell
 * state are static, so every instance of the control shares them.
 */
namespace LanviRo.Desktop.Controls
{
    #region

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using LanviRo.Infrastructure.Themes;
    using LanviRo.Desktop.Controls.Properties;
    using Solbenex.Components.Common;

    #endregion

    /// <summary>
    /// Display audio content in a grid view.
    /// </summary>
    public class SongListControl : UserControl, IPlayerView
    {
        #region Public Fields
        /// <summary>
        /// Preview column identifier.
        /// </summary>
        public const string PreviewColumn = "Preview";

        /// <summary>
        /// Name column identifier.
        /// </summary>
        public const string SongNameColumn = "SongName";

        /// <summary>
        /// Artist column identifier.
        /// </summary>
        public const string ArtistColumn = "Artist";

        /// <summary>
        /// Album column identifier.
        /// </summary>
        public const string AlbumColumn = "Album";

        /// <summary>
        /// Duration column identifier.
        /// </summary>
        public const string TimeColumn = "Time";

        /// <summary>
        /// Price column identifier.
        /// </summary>
        public const string PriceColumn = "Buy";

        /// <summary>
        /// The grid that shows the tracks.
        /// </summary>
        public ExtendedDataGridView dataGridView;
        #endregion

        #region Private Fields
        /// <summary>
        /// The list bound to the grid. It stays null until ShowSearchResults runs, and the lookup,
        /// hit-test, highlight and formatting code all read it, so they assume results have been
        /// shown first.
        /// </summary>
        private SortableBindingList<ThemeManager.Track> tracks;

        /// <summary>
        /// Static, so it is shared by all instances. A value of -1 means no row is highlighted.
        /// </summary>
        private static int currentRowHighlight = -1;

        private IContainer components;

        private AudioControlColumn Preview;

        private StoreTitleColumn SongName;

        private DataGridViewTextBoxColumn Time;

        private DataGridViewTextBoxColumn Artist;

        private DataGridViewTextBoxColumn Album;

        private BuyButtonColumn Buy;
        #endregion

        #region ShowTrackNumber property
        /// <summary>
        /// A boolean value that indicates whether we're going to show the row headers or not.
        /// <para><b>Default value: False.</b></para>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("Show or hide the track number display.")]
        [Localizable(false)]
        [Category("Appearance")]
        [Browsable(true)]
        public bool ShowTrackNumber { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Raised when the user buys a track.
        /// </summary>
        public event EventHandler<TrackEventArgs> BuyTrack = (sender, e) => { };

        /// <summary>
        /// Raised when the user starts or stops the preview of a track.
        /// </summary>
        public event EventHandler<TrackPlaybackEventArgs> PreviewTrack = (sender, e) => { };

        /// <summary>
        /// Raised when the user clicks on an album.
        /// </summary>
        public event EventHandler<AlbumASINEventArgs> AlbumClick = (sender, e) => { };
        #endregion

        /// <summary>
        /// The constructor that initializes the UI definition
        /// </summary>
        public SongListControl()
        {
            // This must run first, because it creates the grid and its columns and attaches the
            // event handlers that the rest of the class relies on.
            this.InitializeComponent();

            this.DoubleBuffered = true;
            // User painting combined with the double-buffer styles makes the control draw through
            // an off-screen buffer.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            // With auto-generation off, binding the track list adds no extra columns, so only the
            // six designer columns appear.
            this.dataGridView.AutoGenerateColumns = false;
            // The price column is looked up by its name, "Buy", even though its header text reads
            // "Price".
            this.dataGridView.Columns[SongListControl.PriceColumn].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }

        #region Event Handlers
        #region DataGridView
        /// <summary>
        /// The result is set here and Handled is set to true, so the grid uses this comparison
        /// instead of its own.
        /// </summary>
        private void dataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column.Name != SongListControl.PreviewColumn)
            {
                // Cells are compared as text. In the Time column, for example, durations of 120000
                // and 90000 compare as strings, so "120000" sorts before "90000".
                e.SortResult = string.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
            }
            
            // The Preview column always falls through to this tiebreak. Other columns use it only
            // when their text compares equal.
            if ((e.Column.Name != SongListControl.PreviewColumn && e.SortResult == 0) || e.Column.Name == SongListControl.PreviewColumn)
            {
                e.SortResult = e.RowIndex1 < e.RowIndex2 ? -1 : 0;

                // Together with the line above, this gives -1, 0 or 1 by row index. For rows 4 and
                // 2, the line above yields 0, and this line turns it into 1.
                e.SortResult = e.SortResult != 0 || e.RowIndex1 <= e.RowIndex2 ? e.SortResult : 1;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called by the page to update the track information for the DataGridView.
        /// </summary>
        /// <param name="trackPurchase"></param>
        public void UpdateTrackDisplay(TrackPurchase trackPurchase)
        {
            // The purchase Id is matched against each track's ASIN. The key used from then on is
            // that track's sequence number, not the row index.
            var id = this.GetSequenceNumberFor(trackPurchase.Id);
            // Purchases for tracks that are not in the current list are ignored.
            if (id < 0)
            {
                return;
            }

            // A finished purchase, or a state of None, removes the entry, so the buy cell goes
            // back to its normal look.
            if (trackPurchase.PurchaseState == PurchaseTransactionState.DownloadComplete ||
                trackPurchase.PurchaseState == PurchaseTransactionState.None)
            {
                BuyButtonCell.Downloads.Remove(id);
            }
            else
            {
                // Otherwise the entry is added or overwritten, so the latest purchase state always
                // wins.
                if (!BuyButtonCell.Downloads.ContainsKey(id))
                {
                    BuyButtonCell.Downloads.Add(id, trackPurchase);
                }
                else
                {
                    BuyButtonCell.Downloads[id] = trackPurchase;
                }
            }

            // Repainting makes BuyButtonCell draw the new state.
            this.dataGridView.Invalidate();
        }

        /// <summary>
        /// Shows results of a new search.
        /// </summary>
        /// <param name="tracksFound"></param>
        /// <param name="sequenceStart"></param>
        public void ShowSearchResults(IList<ThemeManager.Track> tracksFound, int sequenceStart)
        {
            // Tracks must be bound before the height is computed, because InitHeight sums the rows
            // that binding creates.
            this.InitTracks(tracksFound, sequenceStart);
            
            this.InitHeight();
        }

        private void InitHeight()
        {
            // The header height is read from the first column's header cell.
            int headerHeight = this.dataGridView.Columns[0].HeaderCell.Size.Height;
            int rowHeights = 0;
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                rowHeights += row.Height;
            }
            // The grid and the control get the same height, so all rows show without a scrollbar.
            // For example, a 20-pixel header with ten 30-pixel rows gives 320.
            this.dataGridView.Height = (this.Height = headerHeight + rowHeights);
        }

        private void InitTracks(IList<ThemeManager.Track> tracksFound, int sequenceStart)
        {
            for (var i = 0; i < tracksFound.Count; i++)
            {
                // The tracks passed in are changed in place. With sequenceStart 21, they get
                // numbers 21, 22, 23 and so on. These numbers are the keys used for Downloads and
                // PlaybackRow.
                tracksFound[i].SequenceNumber = i + sequenceStart;
            }

            this.tracks = new SortableBindingList<ThemeManager.Track>(tracksFound);

            this.dataGridView.DataSource = this.tracks;

            // The Preview column shows the sequence number, and that number is what the preview
            // logic keys on.
            this.SetDataPropertyName(SongListControl.PreviewColumn, "SequenceNumber");
            this.SetDataPropertyName(SongListControl.SongNameColumn, "Title");
            this.SetDataPropertyName(SongListControl.ArtistColumn, "Creator");
            // The track property has the same name as the Album column constant.
            this.SetDataPropertyName(SongListControl.AlbumColumn, SongListControl.AlbumColumn);
            this.SetDataPropertyName(SongListControl.TimeColumn, "Duration");
            this.SetDataPropertyName(SongListControl.PriceColumn, "Price");

            // Clearing the selection means no cell starts out drawn as selected.
            this.dataGridView.ClearSelection();
        }

        private void SetDataPropertyName(string columnName, string propertyName)
        {
            // Looking up a column by a name that does not exist returns null. That mapping is then
            // skipped.
            var mapping = this.dataGridView.Columns[columnName];
            if (mapping != null)
            {
                mapping.DataPropertyName = propertyName;
            }
        }

        /// <summary>
        /// Called by the page to clear the buy links.
        /// </summary>
        public void ClearTrackDisplay()
        {
            // Every stored purchase state is dropped, so all buy cells go back to their default
            // drawing.
            BuyButtonCell.Downloads.Clear();
            this.dataGridView.Invalidate();
        }

        private int GetSequenceNumberFor(string trackId)
        {
            // A linear search where the first matching ASIN wins. It returns -1 when nothing
            // matches.
            foreach (var track in this.tracks)
            {
                if (track.ASIN.Equals(trackId))
                {
                    return track.SequenceNumber;
                }
            }

            return -1;
        }

        private bool IsOverAlbum(DataGridView.HitTestInfo hitTestInfo)
        {
            ThemeManager.Track track = null;
            // The hit test reports row -1 for headers and empty space, and in that case no track
            // is picked.
            if (hitTestInfo.RowIndex >= 0 && hitTestInfo.RowIndex < this.tracks.Count)
            {
                track = this.tracks[hitTestInfo.RowIndex];
            }

            DataGridViewColumn column = null;
            if (hitTestInfo.ColumnIndex >= 0 && hitTestInfo.ColumnIndex < this.dataGridView.Columns.Count)
            {
                column = this.dataGridView.Columns[hitTestInfo.ColumnIndex];
            }

            // The cursor becomes a hand anywhere on a row whose track is album-only, and anywhere
            // in the Album column, including its header.
            return (track != null && track.IsForAlbumOnly) || (column != null && column.Name == SongListControl.AlbumColumn);
        }

        private void dataGridView_MouseLeave(object sender, EventArgs e)
        {
            // The stored row is cleared because MouseMove will not run again once the pointer has
            // left.
            this.HighlightRow(SongListControl.currentRowHighlight, false);
            this.dataGridView.Cursor = Cursors.Default;
        }

        private void SetCurrentRowHighlight(int row)
        {
            SongListControl.currentRowHighlight = row;
            // AudioControlCell only follows rows whose track can stream, so the preview cell shows
            // hover state just for those rows. The -1 value always passes through.
            if (row == -1 || this.tracks[row].CanStream)
            {
                AudioControlCell.CurrentRowHighlight = row;
            }
        }

        private void dataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // The old row is cleared before the new one is set. When the pointer is over a header
            // or empty space, HighlightRow ignores -1 and the stored row stays at -1.
            this.HighlightRow(SongListControl.currentRowHighlight, false);
            var hitTestInfo = this.dataGridView.HitTest(e.X, e.Y);
            this.HighlightRow(hitTestInfo.RowIndex, true);
            this.dataGridView.Cursor = this.IsOverAlbum(hitTestInfo) ? Cursors.Hand : Cursors.Default;
        }

        private void HighlightRow(int rowIndex, bool highlight)
        {
            // Indices out of range, including -1, change nothing.
            if (rowIndex >= 0 && rowIndex < this.dataGridView.Rows.Count)
            {
                // Clearing a row records -1, and highlighting a row records that row's index.
                this.SetCurrentRowHighlight(!highlight ? -1 : rowIndex);
                var row = this.dataGridView.Rows[rowIndex];
                // Colours change only on rows that already carry their own DefaultCellStyle. Other
                // rows keep the grid's style.
                if (row.HasDefaultCellStyle)
                {
                    row.DefaultCellStyle.BackColor = highlight ? Color.Gainsboro : Color.White;
                    row.DefaultCellStyle.SelectionBackColor = highlight ? Color.Gainsboro : Color.White;
                }
            }
        }

        private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // This deselects the clicked cell so that selection colours never show.
            this.dataGridView.CurrentCell.Selected = false;
            //ignore header row
            if (e.RowIndex < 0)
            {
                return;
            }
            
            var columnName = this.dataGridView.Columns[e.ColumnIndex].Name;
            var track = (ThemeManager.Track)this.dataGridView.Rows[e.RowIndex].DataBoundItem;

            if (columnName.Equals(SongListControl.PriceColumn))
            {
                //if a purchase has already been initiated, ignore clicks until download completes
                if (BuyButtonCell.Downloads.ContainsKey(track.SequenceNumber))
                {
                    // Clicks are ignored while a purchase is in flight. Any other stored state,
                    // such as a failed purchase, lets the click through.
                    var purchase = BuyButtonCell.Downloads[track.SequenceNumber];
                    if (purchase.PurchaseState == PurchaseTransactionState.Purchasing ||
                        purchase.PurchaseState == PurchaseTransactionState.PendingDownload ||
                        purchase.PurchaseState == PurchaseTransactionState.Downloading)
                    {
                        return;
                    }
                }

                // Tracks sold only with their album open the album instead of starting a purchase.
                if (track.IsForAlbumOnly)
                {
                    this.AlbumClick(this, new AlbumASINEventArgs(track.AlbumASIN));
                }
                else if (track.CanPurchase)
                {
                    // The buy button state is reset before the event is raised.
                    BuyButtonCell.ResetBuyButtonState();
                    this.BuyTrack(this, new TrackEventArgs(track));
                }
            }
            else if (columnName.Equals(SongListControl.AlbumColumn))
            {
                //if the user clicks the Album Column we open the album page.
                this.AlbumClick(this, new AlbumASINEventArgs(track.AlbumASIN));
            }
            else if (columnName.Equals(SongListControl.PreviewColumn) && track.CanStream)
            {
                // if they clicked on a row that is playing we need to stop playback.
                if (AudioControlCell.PlaybackRow == track.SequenceNumber)
                {
                    // Clicks are ignored while playback on this row is still starting.
                    if (AudioControlCell.PlaybackStatus == StreamingPlaybackStatus.Starting)
                    {
                        return;
                    }

                    // After None or Error, a click tries again by moving the row to Starting.
                    if (AudioControlCell.PlaybackStatus == StreamingPlaybackStatus.None || AudioControlCell.PlaybackStatus == StreamingPlaybackStatus.Error)
                    {
                        this.SetPlaybackStatus(StreamingPlaybackStatus.Starting);
                    }

                    if (AudioControlCell.PlaybackStatus == StreamingPlaybackStatus.Playing)
                    {
                        this.SetPlaybackStatus(StreamingPlaybackStatus.Stopped);
                    }

                    // Only a row that ends up Stopped asks for a stop. For example, Playing
                    // becomes Stopped and gives false, and Error becomes Starting and gives true.
                    // A row already Stopped stays Stopped, so it sends false again.
                    var play = AudioControlCell.PlaybackStatus != StreamingPlaybackStatus.Stopped;

                    this.PreviewTrack(this, new TrackPlaybackEventArgs(track, play));
                }
                else
                {
                    //clicking on a brand new row starts the preview at 0.
                    AudioControlCell.PlaybackRow = track.SequenceNumber;
                    // The row is recorded before the status changes, so the repaint triggered by
                    // SetPlaybackStatus already draws this row as starting.
                    this.SetPlaybackStatus(StreamingPlaybackStatus.Starting);
                    this.PreviewTrack(this, new TrackPlaybackEventArgs(track, true));
                }
            }
        }

        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double click deselects the cell too, matching the single-click handler.
            this.dataGridView.CurrentCell.Selected = false;
        }

        /// <summary>
        /// Called from the page to indicate that playback is in a certain state.
        /// </summary>
        /// <param name="status"></param>
        public void SetPlaybackStatus(StreamingPlaybackStatus status)
        {
            // The status is static, so it covers whichever row PlaybackRow names, across all
            // instances.
            AudioControlCell.PlaybackStatus = status;
            //if we are stopped or paused we also clear the player row.
            if (status == StreamingPlaybackStatus.None || status == StreamingPlaybackStatus.Paused)
            {
                // None and Paused clear the playing row, while Stopped keeps it. That is why a
                // later click on a stopped row goes through the same-row branch.
                AudioControlCell.PlaybackRow = -1;
            }

            // Repainting lets the preview cells redraw for the new status.
            this.dataGridView.Invalidate();
        }

        private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Rows outside the bound list are left for the grid to format.
            if (e.RowIndex >= this.tracks.Count || e.RowIndex < 0)
            {
                return;
            }

            if (this.dataGridView.Columns[e.ColumnIndex].Name == SongListControl.PriceColumn)
            {
                var track = (ThemeManager.Track)this.dataGridView.Rows[e.RowIndex].DataBoundItem;
                if (track.IsFree)
                {
                    // A free track shows a fixed resource text instead of its price.
                    e.Value = Resources.FreeDownload;
                    e.FormattingApplied = true;
                }
                else if (!track.IsForAlbumOnly)
                {
                    // For an album-only track the value is left alone, so the grid formats the
                    // bound Price itself.
                    e.Value = string.Format(CultureInfo.CurrentUICulture, Resources.BuyFor, track.Price);
                    e.FormattingApplied = true;
                }
            }
            else if (this.dataGridView.Columns[e.ColumnIndex].Name == SongListControl.TimeColumn)
            {
                // The duration is read from the list by row index.
                var duration = this.tracks[e.RowIndex].Duration;
                var formattedDurationString = Resources.MusicStoreUnknownSongDuration;
                if (duration.HasValue)
                {
                    // The duration is treated as milliseconds and cast to int. For example, 215000
                    // becomes 3 minutes 35 seconds before DurationString formats it. A missing
                    // duration shows the resource text for an unknown length.
                    var durationAsTimeSpan = new TimeSpan(0, 0, 0, 0, (int)duration.Value);
                    formattedDurationString = CommonFunctions.DurationString(durationAsTimeSpan);
                }

                e.Value = formattedDurationString;
                e.FormattingApplied = true;
            }
        }
        #endregion

        public LanviRo.Model.Interfaces.IDTMediaPlayer CreatePlayerGraph(Uri sourceUri, double duration)
        {
            // The player is built for the given source and duration and is handed this control's
            // grid.
            return new DShowPlayer(sourceUri, duration, this.dataGridView);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is created only if something is added to it, so it may be null.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid and its six columns in display order: Preview, Song, Time, Artist,
        /// Album, Buy. Each column is named from the class constants, so lookups by name match.
        /// This method also attaches the grid's sort, click, formatting and mouse handlers.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle previewStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle songNameStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle timeStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle artistStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle albumStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle buyStyle = new DataGridViewCellStyle();
            this.dataGridView = new ExtendedDataGridView();
            this.Preview = new AudioControlColumn();
            this.SongName = new StoreTitleColumn();
            this.Time = new DataGridViewTextBoxColumn();
            this.Artist = new DataGridViewTextBoxColumn();
            this.Album = new DataGridViewTextBoxColumn();
            this.Buy = new BuyButtonColumn();
            ((ISupportInitialize)this.dataGridView).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridView.BackgroundColor = Color.White;
            this.dataGridView.BorderStyle = BorderStyle.None;
            this.dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this.dataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = SystemColors.Control;
            columnHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.Preview, this.SongName, this.Time, this.Artist, this.Album, this.Buy });
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = defaultCellStyle;
            this.dataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.Location = new Point(0, 0);
            this.dataGridView.Margin = new Padding(0);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = SystemColors.Control;
            rowHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowHeadersStyle.ForeColor = SystemColors.WindowText;
            rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView.RowHeadersDefaultCellStyle = rowHeadersStyle;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeadersWidth = 60;
            rowsStyle.Padding = new Padding(0, 4, 0, 4);
            rowsStyle.SelectionBackColor = Color.White;
            rowsStyle.SelectionForeColor = Color.Black;
            this.dataGridView.RowsDefaultCellStyle = rowsStyle;
            this.dataGridView.RowTemplate.DefaultCellStyle.Padding = new Padding(0, 5, 0, 5);
            this.dataGridView.RowTemplate.Height = 30;
            this.dataGridView.RowTemplate.ReadOnly = true;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dataGridView.Size = new Size(875, 450);
            this.dataGridView.TabIndex = 4;
            this.dataGridView.SortCompare += new DataGridViewSortCompareEventHandler(this.dataGridView_SortCompare);
            this.dataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
            this.dataGridView.MouseMove += new MouseEventHandler(this.dataGridView_MouseMove);
            this.dataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.dataGridView.MouseLeave += new EventHandler(this.dataGridView_MouseLeave);
            this.dataGridView.CellClick += new DataGridViewCellEventHandler(this.dataGridView_CellClick);
            // 
            // Preview
            // 
            this.Preview.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            previewStyle.Padding = new Padding(0, 5, 0, 5);
            this.Preview.DefaultCellStyle = previewStyle;
            this.Preview.HeaderText = "";
            this.Preview.Name = SongListControl.PreviewColumn;
            this.Preview.ReadOnly = true;
            this.Preview.Resizable = DataGridViewTriState.False;
            this.Preview.SortMode = DataGridViewColumnSortMode.Automatic;
            this.Preview.Width = 25;
            // 
            // SongName
            // 
            this.SongName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            songNameStyle.Padding = new Padding(5, 0, 0, 0);
            this.SongName.DefaultCellStyle = songNameStyle;
            this.SongName.HeaderText = "Song";
            this.SongName.Name = SongListControl.SongNameColumn;
            this.SongName.ReadOnly = true;
            this.SongName.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // Time
            // 
            this.Time.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            timeStyle.Padding = new Padding(5, 0, 0, 0);
            this.Time.DefaultCellStyle = timeStyle;
            this.Time.HeaderText = SongListControl.TimeColumn;
            this.Time.Name = SongListControl.TimeColumn;
            this.Time.ReadOnly = true;
            this.Time.Width = 60;
            // 
            // Artist
            // 
            this.Artist.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            artistStyle.Padding = new Padding(5, 0, 0, 0);
            this.Artist.DefaultCellStyle = artistStyle;
            this.Artist.HeaderText = SongListControl.ArtistColumn;
            this.Artist.Name = SongListControl.ArtistColumn;
            this.Artist.ReadOnly = true;
            // 
            // Album
            // 
            this.Album.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            albumStyle.Padding = new Padding(5, 0, 0, 0);
            this.Album.DefaultCellStyle = albumStyle;
            this.Album.HeaderText = SongListControl.AlbumColumn;
            this.Album.Name = SongListControl.AlbumColumn;
            this.Album.ReadOnly = true;
            // 
            // Buy
            // 
            this.Buy.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            buyStyle.Padding = new Padding(3);
            this.Buy.DefaultCellStyle = buyStyle;
            this.Buy.HeaderText = "Price";
            this.Buy.MinimumWidth = 130;
            this.Buy.Name = SongListControl.PriceColumn;
            this.Buy.ReadOnly = true;
            this.Buy.Resizable = DataGridViewTriState.False;
            this.Buy.SortMode = DataGridViewColumnSortMode.Automatic;
            this.Buy.Width = 130;
            // 
            // SongListControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.dataGridView);
            this.Name = "SongListControl";
            this.Size = new Size(875, 450);
            ((ISupportInitialize)this.dataGridView).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
