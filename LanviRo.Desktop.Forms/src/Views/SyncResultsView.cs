/*
 * Fills a list window with a sync's results and shows it without blocking. Show copies the
 * results, sorts them by the comparer's group and then by original position, and walks the sorted
 * list in runs of equal group. Each run becomes a ListViewGroup headed by SyncResultsGroup's text,
 * with one row per result. Every call clears the list and its groups first, then sets the summary
 * line from the result count and device name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The window that lists what one sync did item by item, grouped into errors and successes
    /// in each direction, errors to the device first. The same window is filled again for each
    /// sync it shows.
    /// </summary>
    public class SyncResultsView : DTDialogBase
    {
        /// <summary>
        /// Used both to sort and to find where each group ends, so the runs match the sort order.
        /// </summary>
        private readonly SyncResultsInfoComparer comparer = new SyncResultsInfoComparer();

        private TableLayoutPanel pnlContent;
        private Label lblSummary;
        private ListView resultsList;
        private ColumnHeader colName;
        private ColumnHeader colAction;
        private ColumnHeader colResult;
        private Button btnClose;

        public SyncResultsView()
        {
            InitializeComponent();
            Title = "Sync results";
        }

        /// <summary>
        /// Fills the list with the results of a sync of the device and shows the window.
        /// </summary>
        public void Show(IList<SyncResultsInfo> results, IDevice device)
        {
            // Sorts a copy, so the caller's list keeps its order.
            var sorted = new List<SyncResultsInfo>(results);
            // A stable order inside each group: the comparer only tells the groups apart.
            var order = new Dictionary<SyncResultsInfo, int>();
            // List.Sort is not stable, so each result's original index breaks ties within a group.
            for (int i = 0; i < sorted.Count; i++)
                order[sorted[i]] = i;
            sorted.Sort((x, y) =>
                {
                    int byGroup = comparer.Compare(x, y);
                    return byGroup != 0 ? byGroup : order[x].CompareTo(order[y]);
                });

            // Redraw is suspended during the fill; finally makes sure EndUpdate runs even if an
            // item throws.
            resultsList.BeginUpdate();
            try
            {
                resultsList.Items.Clear();
                // Groups are cleared as well as items, so filling again leaves no old headings.
                resultsList.Groups.Clear();

                int start = 0;
                // For group keys A, A, B: start 0 stops end at 2 for a group of two, then start 2
                // gives end 3 for a group of one.
                while (start < sorted.Count)
                {
                    int end = start + 1;
                    while (end < sorted.Count && comparer.Compare(sorted[start], sorted[end]) == 0)
                        end++;

                    // The heading is built from the run's first result and the run's length.
                    var heading = new SyncResultsGroup(device) { Value = sorted[start].Data, ItemCount = end - start };
                    var group = new ListViewGroup(heading.Text);
                    resultsList.Groups.Add(group);
                    for (int i = start; i < end; i++)
                    {
                        resultsList.Items.Add(CreateItem(sorted[i].Data, group));
                    }
                    start = end;
                }
            }
            finally
            {
                resultsList.EndUpdate();
            }

            // No results shows the success text; otherwise the device name and count, for example
            // "Phone: 3 items", with "1 item" for a single result.
            lblSummary.Text = sorted.Count == 0
                ? Resources.SuccessfullySynced
                : string.Format(CultureInfo.CurrentUICulture, "{0}: {1}", device.Name, sorted.Count == 1 ? "1 item" : sorted.Count + " items");

            ShowModeless();
        }

        private static ListViewItem CreateItem(SyncResultsData data, ListViewGroup group)
        {
            // Uses the media title when there is media, otherwise the playlist's name.
            string name = data.Media != null ? data.Media.Title : data.Playlist.Name;
            // Only Delete shows the remove caption; every other category is shown as a copy.
            string action = data.SyncCategory == SyncCategory.Delete ? Resources.RemoveCaption : "Copy";
            var item = new ListViewItem(new[] { name, action, ResultText(data.SyncErrorType) }, group);
            // Any error turns the whole row red.
            if (data.SyncErrorType != SyncErrorType.None)
                item.ForeColor = Color.Firebrick;
            return item;
        }

        private static string ResultText(SyncErrorType errorType)
        {
            // Error types with no case of their own show as "Failed".
            switch (errorType)
            {
                case SyncErrorType.None:
                    return "Done";
                case SyncErrorType.OutOfSpace:
                    return "Not enough space on the device";
                case SyncErrorType.FileExists:
                    return "A file of that name already exists";
                case SyncErrorType.TranscodeError:
                    return "The file could not be converted";
                case SyncErrorType.ProtectedMedia:
                    return "The file is copy-protected";
                case SyncErrorType.UnsupportedMedia:
                    return Resources.FileFormatNotSupported;
                default:
                    return "Failed";
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Lays out the summary, a detail list filling the remaining height, and a close button
        /// that also answers Enter and Escape.
        /// </summary>
        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblSummary = new Label();
            resultsList = new ListView();
            colName = new ColumnHeader();
            colAction = new ColumnHeader();
            colResult = new ColumnHeader();
            btnClose = new Button();
            pnlContent.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblSummary, 0, 0);
            pnlContent.Controls.Add(resultsList, 0, 1);
            pnlContent.Controls.Add(btnClose, 0, 2);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(10);
            pnlContent.RowCount = 3;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.TabIndex = 0;
            // 
            // lblSummary
            // 
            lblSummary.AutoSize = true;
            lblSummary.Margin = new Padding(3, 3, 3, 8);
            lblSummary.Name = "lblSummary";
            // 
            // resultsList
            // 
            resultsList.Columns.AddRange(new[] { colName, colAction, colResult });
            resultsList.Dock = DockStyle.Fill;
            resultsList.FullRowSelect = true;
            resultsList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            resultsList.Name = "resultsList";
            resultsList.ShowGroups = true;
            resultsList.TabIndex = 0;
            resultsList.UseCompatibleStateImageBehavior = false;
            resultsList.View = View.Details;
            // 
            // colName
            // 
            colName.Text = "Name";
            colName.Width = 260;
            // 
            // colAction
            // 
            colAction.Text = "Action";
            colAction.Width = 70;
            // 
            // colResult
            // 
            colResult.Text = "Result";
            colResult.Width = 220;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Right;
            btnClose.Margin = new Padding(3, 8, 3, 3);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 23);
            btnClose.TabIndex = 1;
            btnClose.Text = Resources.CloseCaption;
            btnClose.UseVisualStyleBackColor = true;
            // 
            // SyncResultsView
            // 
            AcceptButton = btnClose;
            CancelButton = btnClose;
            AllowResize = true;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlContent);
            MinimumSize = new Size(400, 250);
            Name = "SyncResultsView";
            Size = new Size(600, 400);
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
