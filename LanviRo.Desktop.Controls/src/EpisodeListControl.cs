/*
 * Shows podcast episodes in a read-only, multi-select DataGridView bound to a BindingList, so a
 * row index is also an index into episodes. Titles, dates and durations are formatted on the fly,
 * and a HashSet records which episodes show their synopsis in a taller row. The expand, play and
 * download cells keep static state and raise static events, so handlers check that an event's Tag
 * is this control, and Dispose unsubscribes them. Mouse tracking updates the highlighted row in
 * all three cell types, starts a drag once the pointer leaves a small box around a left press, and
 * builds a context menu on a right press.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The episodes of a podcast as a list: an expand button that opens the episode's synopsis
    /// under its title, a play button, title, publication date, duration and a download (or
    /// cancel) button. The row under the mouse is highlighted.
    /// </summary>
    public class EpisodeListControl : UserControl
    {
        private const string ExpandColumnName = "Expand";
        private const string PlayColumnName = "Play";
        private const string TitleColumnName = "Title";
        private const string DateColumnName = "Date";
        private const string DurationColumnName = "Duration";
        private const string DownloadColumnName = "Download";
        private const int RowHeight = 26;
        /// <summary>
        /// An expanded row is three normal rows high (78 = 3 * 26), so the synopsis has room under
        /// the title.
        /// </summary>
        private const int ExpandedRowHeight = 78;

        private static readonly Color highlightColor = Color.FromArgb(230, 240, 250);
        private static readonly Color selectionColor = Color.FromArgb(200, 220, 240);

        private readonly ExtendedDataGridView dataGridView;
        private readonly Label noMediaWarning;
        /// <summary>
        /// The grid's data source; every row index in the handlers below is used as an index into
        /// this list.
        /// </summary>
        private readonly BindingList<IPodcastMedia> episodes = new BindingList<IPodcastMedia>();
        /// <summary>
        /// Episodes whose rows are currently expanded; an episode is added or removed only by
        /// OnExpandCollapseClick, RemoveMedia and ClearMedia.
        /// </summary>
        private readonly HashSet<IPodcastMedia> expanded = new HashSet<IPodcastMedia>();
        /// <summary>
        /// The area around a left press that the pointer must leave before a drag starts;
        /// Rectangle.Empty means no drag is pending.
        /// </summary>
        private Rectangle dragBox = Rectangle.Empty;

        public event EventHandler<MediaEventArgs> PlayEpisode = delegate { };
        public event EventHandler SelectionChanged = delegate { };
        public event EventHandler<ContextMenuOpeningEventArgs> ContextMenuOpening = delegate { };
        public event EventHandler<MediaEventArgs> DownloadEpisode = delegate { };
        public event EventHandler<MediaEventArgs> CancelDownloadEpisode = delegate { };
        public event ItemDragEventHandler ItemDragMedia = delegate { };

        public EpisodeListControl()
        {
            dataGridView = new ExtendedDataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = true,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal,
                Name = "dataGridView"
            };
            // New rows start collapsed at RowHeight; OnExpandCollapseClick changes the height of a
            // single row.
            dataGridView.RowTemplate.Height = RowHeight;
            dataGridView.DefaultCellStyle.SelectionBackColor = selectionColor;
            dataGridView.DefaultCellStyle.SelectionForeColor = Color.Black;

            var expandColumn = new DataGridViewColumn(new ExpandDetailsCell()) { Name = ExpandColumnName, Width = 20, Resizable = DataGridViewTriState.False, HeaderText = string.Empty };
            var playColumn = new PlayControlColumn { Name = PlayColumnName, HeaderText = string.Empty };
            var titleColumn = new DataGridViewTextBoxColumn { Name = TitleColumnName, HeaderText = "Episode", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            // Wrapping and top-left alignment keep the title on the first line when the synopsis
            // is appended below it in an expanded row.
            titleColumn.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            titleColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            var dateColumn = new DataGridViewTextBoxColumn { Name = DateColumnName, HeaderText = "Date", Width = 90 };
            var durationColumn = new DataGridViewTextBoxColumn { Name = DurationColumnName, HeaderText = "Time", Width = 60 };
            var downloadColumn = new DownloadButtonColumn { Name = DownloadColumnName, HeaderText = string.Empty, Width = 100 };
            dataGridView.Columns.AddRange(new DataGridViewColumn[] { expandColumn, playColumn, titleColumn, dateColumn, durationColumn, downloadColumn });

            // Each change to episodes raises ListChanged, so the grid adds and removes rows
            // without further calls.
            dataGridView.DataSource = episodes;
            dataGridView.CellFormatting += OnCellFormatting;
            dataGridView.CellClick += OnCellClick;
            dataGridView.CellDoubleClick += OnCellDoubleClick;
            dataGridView.SelectionChanged += (sender, e) => SelectionChanged(this, EventArgs.Empty);
            dataGridView.MouseMove += OnGridMouseMove;
            dataGridView.MouseLeave += OnGridMouseLeave;
            dataGridView.MouseDown += OnGridMouseDown;
            dataGridView.MouseUp += OnGridMouseUp;

            noMediaWarning = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.FromArgb(94, 94, 94),
                BackColor = Color.White,
                Visible = false,
                Name = "noMediaWarning"
            };

            Controls.Add(dataGridView);
            // Both controls fill the whole area; ShowNoMediaWarning decides which of them is
            // visible.
            Controls.Add(noMediaWarning);

            // The cell types keep static state, and each receives this control and the two colours
            // to use as highlight and selection backgrounds.
            ExpandDetailsCell.InitStatics(this, highlightColor, selectionColor);
            PlayControlCell.InitStatics(this, highlightColor, selectionColor);
            // These events are static and shared by every list, so the handlers ignore clicks
            // whose Tag is a different control.
            ExpandDetailsCell.ExpandCollapsClick += OnExpandCollapseClick;
            PlayControlCell.PlayClick += OnPlayClick;
        }

        /// <summary>
        /// Background of the row under the mouse.
        /// </summary>
        public static Color HighlightColor
        {
            get { return highlightColor; }
        }

        public string NoMediaWarningText
        {
            get { return noMediaWarning.Text; }
            set { noMediaWarning.Text = value; }
        }

        /// <summary>
        /// Whether episodes can be downloaded from the list; without it the download buttons are
        /// not drawn and do nothing.
        /// </summary>
        public bool DownloadsEnabled
        {
            get { return DownloadButtonCell.Enabled; }
            set
            {
                // The flag is static on DownloadButtonCell, so it applies to every episode list at
                // once; invalidating redraws the buttons with the new setting.
                DownloadButtonCell.Enabled = value;
                dataGridView.Invalidate();
            }
        }

        public void ShowNoMediaWarning(bool show)
        {
            noMediaWarning.Visible = show;
            dataGridView.Visible = !show;
            // The label is brought to the front so it is drawn above the grid.
            if (show)
                noMediaWarning.BringToFront();
        }

        /// <summary>
        /// Adds the podcast episodes among the media; other media are left out.
        /// </summary>
        public void AddMediaList(IList<IMedia> mediaList)
        {
            foreach (IMedia media in mediaList)
            {
                var episode = media as IPodcastMedia;
                // Media that are not podcast episodes are skipped, and so are episodes already
                // listed, so adding the same list twice changes nothing.
                if (episode != null && !episodes.Contains(episode))
                    episodes.Add(episode);
            }
        }

        public void RemoveMedia(IList<IMedia> mediaList)
        {
            foreach (IMedia media in mediaList)
            {
                var episode = media as IPodcastMedia;
                if (episode == null)
                    continue;
                // The expanded mark is dropped with the row, so an episode that is removed and
                // added again comes back collapsed, at the normal row height.
                expanded.Remove(episode);
                episodes.Remove(episode);
            }
        }

        public void ClearMedia()
        {
            expanded.Clear();
            episodes.Clear();
        }

        /// <summary>
        /// Selects exactly the given episodes and scrolls the first into view.
        /// </summary>
        public void SelectMedia(IList<IMedia> mediaList)
        {
            // Any earlier selection is dropped, so an episode missing from mediaList ends up
            // unselected and an empty list clears the selection.
            dataGridView.ClearSelection();
            bool first = true;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (!mediaList.Contains((IMedia)row.DataBoundItem))
                    continue;
                row.Selected = true;
                if (first)
                {
                    // Only the first match is scrolled to; with no match the view does not move.
                    dataGridView.FirstDisplayedScrollingRowIndex = row.Index;
                    first = false;
                }
            }
        }

        /// <summary>
        /// The selected episodes in list order.
        /// </summary>
        public IList<IMedia> SelectedMedia()
        {
            var selected = new List<IMedia>();
            // Walks every row instead of the grid's selected-row collection, so the result follows
            // list order rather than the order of selection.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (row.Selected)
                    selected.Add((IMedia)row.DataBoundItem);
            }
            return selected;
        }

        /// <summary>
        /// Redraws the episode's row, after its status or download progress changed.
        /// </summary>
        public void RefreshMedia(IMedia media)
        {
            var episode = media as IPodcastMedia;
            // A non-episode or an episode not in the list leaves the grid as it is.
            int index = episode == null ? -1 : episodes.IndexOf(episode);
            if (index >= 0)
                dataGridView.InvalidateRow(index);
        }

        /// <summary>
        /// Drags the selected episodes; the data is the clipboard key given.
        /// </summary>
        public void DoDragDrop(string key)
        {
            // Calls the control's own two-argument DoDragDrop with the key as data, allowing only
            // a copy.
            DoDragDrop(key, DragDropEffects.Copy);
        }

        /// <summary>
        /// Whether the row's episode has a synopsis to show, and whether it is showing.
        /// </summary>
        public ExpandInfo GetExpandInfo(int rowIndex)
        {
            // Indexes outside the list, such as the -1 of a header, report a row that cannot be
            // expanded.
            if (rowIndex < 0 || rowIndex >= episodes.Count)
                return new ExpandInfo(false, false);
            IPodcastMedia episode = episodes[rowIndex];
            // An episode can be expanded only when its synopsis is not empty.
            return new ExpandInfo(!string.IsNullOrEmpty(episode.Synopsis), expanded.Contains(episode));
        }

        private void OnExpandCollapseClick(object sender, ExpandDetailsClickEventArgs e)
        {
            // Clicks raised for another list, for a row out of range or for an episode without a
            // synopsis are ignored.
            if (e.Tag != this || e.Row < 0 || e.Row >= episodes.Count || !GetExpandInfo(e.Row).Expandable)
                return;
            IPodcastMedia episode = episodes[e.Row];
            // Remove returns false when the episode was not expanded, so this one line toggles the
            // mark either way.
            if (!expanded.Remove(episode))
                expanded.Add(episode);
            // Sets the row height from the new state, for example 26 to 78 when opening, and the
            // repaint shows the synopsis through OnCellFormatting.
            dataGridView.Rows[e.Row].Height = expanded.Contains(episode) ? ExpandedRowHeight : RowHeight;
            dataGridView.InvalidateRow(e.Row);
        }

        private void OnPlayClick(object sender, PlayControlClickEventArgs e)
        {
            if (e.Tag == this && e.Row >= 0 && e.Row < episodes.Count)
                PlayEpisode(this, new MediaEventArgs(episodes[e.Row]));
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= episodes.Count)
                return;
            IPodcastMedia episode = episodes[e.RowIndex];
            switch (dataGridView.Columns[e.ColumnIndex].Name)
            {
                case TitleColumnName:
                    // An expanded title carries the synopsis on a new line; a collapsed one shows
                    // only the title.
                    e.Value = expanded.Contains(episode) ? episode.Title + Environment.NewLine + episode.Synopsis : episode.Title;
                    break;
                case DateColumnName:
                    // DateTime.MinValue stands for a missing date and is shown blank.
                    e.Value = episode.PublicationDate == DateTime.MinValue ? string.Empty : episode.PublicationDate.ToShortDateString();
                    break;
                case DurationColumnName:
                    // Duration is in seconds: 3600 becomes a one-hour TimeSpan for DurationString,
                    // and 0 or less is shown blank.
                    e.Value = episode.Duration > 0 ? CommonFunctions.DurationString(TimeSpan.FromSeconds(episode.Duration)) : string.Empty;
                    break;
                default:
                    // Other columns return without FormattingApplied, so their own cells format
                    // their values.
                    return;
            }
            e.FormattingApplied = true;
        }

        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks on the download column count, and only while downloads are enabled.
            if (e.RowIndex < 0 || e.RowIndex >= episodes.Count || dataGridView.Columns[e.ColumnIndex].Name != DownloadColumnName || !DownloadsEnabled)
                return;
            IPodcastMedia episode = episodes[e.RowIndex];
            // A download that is running or pending is cancelled; an episode already downloaded
            // does nothing; every other status starts a download.
            if (episode.Status == MediaStatus.Downloading || episode.Status == MediaStatus.PendingDownload)
                CancelDownloadEpisode(this, new MediaEventArgs(episode));
            else if (episode.Status != MediaStatus.Downloaded)
                DownloadEpisode(this, new MediaEventArgs(episode));
        }

        private void OnCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double click plays the episode except on the download column, so clicking download
            // twice does not also start playback.
            if (e.RowIndex >= 0 && e.RowIndex < episodes.Count && dataGridView.Columns[e.ColumnIndex].Name != DownloadColumnName)
                PlayEpisode(this, new MediaEventArgs(episodes[e.RowIndex]));
        }

        private void OnGridMouseMove(object sender, MouseEventArgs e)
        {
            // HitTest returns -1 when the pointer is outside all rows, which clears the highlight.
            int row = dataGridView.HitTest(e.X, e.Y).RowIndex;
            // The grid is redrawn only when the highlighted row changes, not on every mouse move.
            if (row != DownloadButtonCell.CurrentRowHighlight)
            {
                SetRowHighlight(row);
            }

            // A drag starts only while the left button is held, a press has set dragBox, and the
            // pointer has left that box.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && dragBox != Rectangle.Empty && !dragBox.Contains(e.Location))
            {
                // The box is cleared first, so one press starts at most one drag.
                dragBox = Rectangle.Empty;
                IList<IMedia> selected = SelectedMedia();
                if (selected.Count > 0)
                    ItemDragMedia(this, new ItemDragEventArgs(MouseButtons.Left, selected));
            }
        }

        private void OnGridMouseLeave(object sender, EventArgs e)
        {
            SetRowHighlight(-1);
        }

        private void SetRowHighlight(int row)
        {
            // All three cell types keep the highlighted row in a static field, and they must
            // agree, so they are set together.
            DownloadButtonCell.CurrentRowHighlight = row;
            ExpandDetailsCell.CurrentRowHighlight = row;
            PlayControlCell.CurrentRowHighlight = row;
            // The whole grid is invalidated so both the row losing the highlight and the row
            // gaining it are redrawn.
            dataGridView.Invalidate();
        }

        private void OnGridMouseDown(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hit = dataGridView.HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && hit.RowIndex >= 0)
            {
                Size dragSize = SystemInformation.DragSize;
                // The box is centred on the press with the system drag size: a 4 by 4 drag size
                // and a press at (100, 50) give the box (98, 48, 4, 4).
                dragBox = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
            }
            else if (e.Button == MouseButtons.Right && hit.RowIndex >= 0)
            {
                // A right click on an unselected row selects only that row; on a row that is
                // already selected, the current multiple selection is kept for the menu.
                if (!dataGridView.Rows[hit.RowIndex].Selected)
                {
                    dataGridView.ClearSelection();
                    dataGridView.Rows[hit.RowIndex].Selected = true;
                }
                ShowContextMenu(hit.RowIndex, e.Location);
            }
        }

        private void OnGridMouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button cancels any pending drag.
            dragBox = Rectangle.Empty;
        }

        private void ShowContextMenu(int rowIndex, Point location)
        {
            // A new menu is built for every right click, and listeners fill it from
            // ContextMenuOpening.
            var contextMenu = new ContextMenuStrip();
            var args = new ContextMenuOpeningEventArgs(contextMenu, episodes[rowIndex], rowIndex, location);
            ContextMenuOpening(this, args);
            // A cancelled or empty menu is never shown and is disposed immediately.
            if (args.Cancel || contextMenu.Items.Count == 0)
            {
                contextMenu.Dispose();
                return;
            }
            // Disposal is deferred with BeginInvoke, so the menu is not disposed while its own
            // Closed event is still being handled.
            contextMenu.Closed += (sender, e) => BeginInvoke(new MethodInvoker(contextMenu.Dispose));
            contextMenu.Show(dataGridView, location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The static events would otherwise keep referencing this control after it is
                // disposed.
                ExpandDetailsCell.ExpandCollapsClick -= OnExpandCollapseClick;
                PlayControlCell.PlayClick -= OnPlayClick;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Whether a row of the episode list can be expanded, and whether it is.
    /// </summary>
    public struct ExpandInfo
    {
        public bool Expandable { get; private set; }
        public bool Expanded { get; private set; }

        public ExpandInfo(bool expandable, bool expanded)
            : this()
        {
            Expandable = expandable;
            Expanded = expanded;
        }
    }

    /// <summary>
    /// Carries the media item an event concerns.
    /// </summary>
    public class MediaEventArgs : EventArgs
    {
        public IMedia Media { get; private set; }

        public MediaEventArgs(IMedia media)
        {
            Media = media;
        }
    }
}
