/*
 * Shows a list of activities in a grid bound to a BindingList of IImportInfo items, with a
 * progress wheel until that list arrives. Callers on any thread pass the list to SetDataSource and
 * call Show and UpdateDisplay, and each of these hands its work to the UI thread through
 * BeginInvoke. The initialized flag is set only once binding is done, and it decides whether Show
 * displays the wheel and whether single-row updates are applied. User actions from the clear
 * button, double-clicks and the right-click menu are only raised as events with a grid row index;
 * subscribers act on the data. currentMenuRow carries the right-clicked row over to the later menu
 * click.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    public class ActivityView : DTDialogBase
    {
        /// <summary>
        /// These names must match the column Names set in InitializeComponent, because
        /// SetDataPropertyName and the right-click handler look columns up by them.
        /// </summary>
        private const string IdColumn = "Id";
        private const string NameColumn = "ActivityName";
        private const string ProgressColumn = "ProgressPercentage";
        private const string ProgressInfoColumn = "ProgressInfo";

        /// <summary>
        /// Written only inside the delegate queued by SetDataSource, and read only after Show and
        /// UpdateDisplay(int) have moved onto the UI thread.
        /// </summary>
        private bool initialized;

        private IContainer components;
        private Panel headerPanel;
        private Label lblError;
        private Button clearList;
        private ExtendedDataGridView dataGridView;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem showInLibraryToolStripMenuItem;
        private ToolStripMenuItem removeFromListToolStripMenuItem;
        private ToolStripMenuItem copyDownloadLinkToolStripMenuItem;
        /// <summary>
        /// Grid columns, added in this order in InitializeComponent, with their Names taken from
        /// the constants above.
        /// </summary>
        private ActivityColumn Id;
        private DataGridViewTextBoxColumn ActivityName;
        private DataGridViewTextBoxColumn ProgressPercentage;
        private DataGridViewTextBoxColumn ProgressInfo;
        private ProgressWheel progressWheel1;

        /// <summary>
        /// Empty default handlers let the events be raised without a null check.
        /// </summary>
        public event EventHandler<RowEventArgs> Delete = (d, e) => { };
        /// <summary>
        /// Raised both by a cell double-click and by the library menu item, so subscribers cannot
        /// tell which one was used.
        /// </summary>
        public event EventHandler<RowEventArgs> DownloadSelected = (d, e) => { };
        public event EventHandler<RowEventArgs> CopyLinkToClipboard = (d, e) => { };
        public event EventHandler ClearList = (d, e) => { };

        public ActivityView()
        {
            InitializeComponent();
            AllowResize = true;
            CanMinimize = true;
            Title = Resources.ActivityViewCaption;
            IsOwned = false;
            SaveState = true;
            // Otherwise binding would add a column for every public property of the bound items.
            dataGridView.AutoGenerateColumns = false;
            // Creates the window handle now, so that InvokeRequired and BeginInvoke work from
            // other threads before the window has ever been shown. Without a handle, BeginInvoke
            // throws.
            CreateHandle();
        }

        public void SetDataSource(BindingList<Solbenex.Repository.IImportInfo> activities)
        {
            // Binding runs later on the UI thread, so this method returns before the grid is
            // filled. Callers may invoke it from any thread.
            BeginInvoke(new MethodInvoker(() =>
                                              {
                                                  // All four property names are assigned before
                                                  // DataSource is set.
                                                  SetDataPropertyName(IdColumn, IdColumn);
                                                  // Column names and bound property names differ. For
                                                  // example, the NameColumn column shows DisplayName.
                                                  SetDataPropertyName(NameColumn, "DisplayName");
                                                  SetDataPropertyName(ProgressColumn, "DownloadPercent");
                                                  SetDataPropertyName(ProgressInfoColumn, ProgressInfoColumn);
                                                  dataGridView.DataSource = activities;

                                                  // Leaves no row selected right after binding.
                                                  dataGridView.ClearSelection();
                                                  // Until this flag is set, Show keeps the progress
                                                  // wheel visible and UpdateDisplay(int) ignores row
                                                  // updates.
                                                  initialized = true;
                                                  clearList.Enabled = true;
                                                  // Removes the wheel that Show put up if the view was
                                                  // shown before the list arrived.
                                                  ProgressWheel.HideProgressWheel(progressWheel1);
                                              }));
        }

        private void SetDataPropertyName(string columnName, string propertyName)
        {
            // Columns are looked up by Name, and a missing column is skipped without error.
            DataGridViewColumn column = dataGridView.Columns[columnName];
            if (column != null)
            {
                column.DataPropertyName = propertyName;
            }
        }

        /// <summary>
        /// Hides the base Show rather than overriding it, so a call through a base-class reference
        /// skips this code.
        /// </summary>
        public new void Show()
        {
            // Queues Show again on the UI thread and returns at once, so a caller on another
            // thread does not wait for the window.
            if (dataGridView.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Show));
                return;
            }
            lblError.Text = null;

            if (!initialized)
            {
                ProgressWheel.ShowProgressWheel(progressWheel1);
            }

            ShowModeless();
            // Does nothing when the list is empty.
            SelectRow(0);

            BringToFront();
        }

        public void ShowError(string message)
        {
            lblError.Text = message;
        }

        private void headerPanel_Paint(object sender, PaintEventArgs e)
        {
            // Draws a one-pixel gray line at y = 0 across the panel's full width, as a top border.
            Color lineColor = Color.FromArgb(171, 173, 179);
            using (Pen penLine = new Pen(lineColor, 1.0f))
            {
                e.Graphics.DrawLine(penLine,0, 0, headerPanel.Width, 0);
            }
        }

        /// <summary>
        /// Hide keeps this instance and its bound list, so the same view can be shown again.
        /// </summary>
        private void ImportView_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Escape)
            {
                Hide();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // OnResize can run before InitializeComponent assigns headerPanel.
            if(null != headerPanel)
            {
                // The top border spans the panel's width, so it is redrawn on every resize.
                headerPanel.Invalidate();
            }
            base.OnResize(e);
        }

        private void clearList_Click(object sender, EventArgs e)
        {
            // The view leaves its rows alone here; subscribers decide what clearing means.
            ClearList(this, EventArgs.Empty);
        }

        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Hands over the clicked row's index and nothing else.
            DownloadSelected(this, new RowEventArgs(e.RowIndex));
        }

        private void showInLibraryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses the row remembered at the right-click, then resets it to -1.
            DownloadSelected(this, new RowEventArgs(currentMenuRow));
            currentMenuRow = -1;
        }

        private void removeFromListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Delete(this, new RowEventArgs(currentMenuRow));
            currentMenuRow = -1;
        }

        private void copyDownloadLinkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyLinkToClipboard(this, new RowEventArgs(currentMenuRow));
            currentMenuRow = -1;
        }

        /// <summary>
        /// -1 means no row is targeted. Each menu action resets it after raising its event.
        /// </summary>
        private int currentMenuRow = -1;

        private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // The progress cell is found through the column Name, so this keeps working if the
                // columns are reordered.
                var cell = dataGridView.Rows[e.RowIndex].Cells[dataGridView.Columns[ProgressColumn].Index];
                // Assumes the bound DownloadPercent value is a boxed int. The library item is
                // offered only at 100 or more.
                var isComplete = (int)cell.Value >= 100;
                // Example: at 42 the library item is hidden, and at 100 it is shown; the other two
                // items are always visible.
                contextMenuStrip.Items["showInLibraryToolStripMenuItem"].Visible = isComplete;

                // The rectangle gives the clicked cell's position on the grid, used to place the
                // menu.
                var r = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);

                // Remembered for the menu item handlers, which run after this handler returns.
                currentMenuRow = e.RowIndex;
                // e.Y is relative to the clicked cell, so the cell's top is added.
                contextMenuStrip.Show(this, e.X, e.Y + r.Top);
            }
        }

        /// <summary>
        /// Repaints the whole grid and its child controls so that every row shows the current bound
        /// values.
        /// </summary>
        internal void UpdateDisplay()
        {
            if (dataGridView.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateDisplay));
                return;
            }
            dataGridView.Invalidate(true);
        }

        private void SelectRow(int rowIndex)
        {
            // Indexes past the last row are ignored.
            if (dataGridView.Rows.Count > rowIndex)
            {
                // Scrolls so the row is at the top, then makes it the only selected row, as
                // MultiSelect is off.
                dataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
                dataGridView.ClearSelection();
                dataGridView.Rows[rowIndex].Selected = true;
            }
        }

        /// <summary>
        /// Repaints one row, then scrolls to it and selects it, so the last updated row stays in
        /// view.
        /// </summary>
        internal void UpdateDisplay(int rowIndex)
        {
            if (dataGridView.InvokeRequired)
            {
                // Needs its own delegate because MethodInvoker takes no arguments and
                // UpdateDisplay is overloaded.
                BeginInvoke(new UpdateDisplayDelegate(UpdateDisplay), new object[] { rowIndex });
                return;
            }

            // Before binding, the given index may not match any row in the grid.
            if (!initialized)
                return;
            dataGridView.InvalidateRow(rowIndex);
            SelectRow(rowIndex);
        }

        /// <summary>
        /// components owns the context menu, so it is disposed together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, styles and event wiring, and loads text and layout through
        /// ApplyResources. The progress wheel is added before the grid, so it sits above it in
        /// z-order and covers it until it is hidden. Rows are 60 pixels high, read-only and not
        /// resizable, and the grid allows only a single selected row.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ActivityView));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            headerPanel = new Panel();
            clearList = new Button();
            lblError = new Label();
            dataGridView = new ExtendedDataGridView();
            Id = new ActivityColumn();
            ActivityName = new DataGridViewTextBoxColumn();
            ProgressPercentage = new DataGridViewTextBoxColumn();
            ProgressInfo = new DataGridViewTextBoxColumn();
            contextMenuStrip = new ContextMenuStrip(components);
            showInLibraryToolStripMenuItem = new ToolStripMenuItem();
            removeFromListToolStripMenuItem = new ToolStripMenuItem();
            copyDownloadLinkToolStripMenuItem = new ToolStripMenuItem();
            progressWheel1 = new ProgressWheel();
            headerPanel.SuspendLayout();
            ((ISupportInitialize)dataGridView).BeginInit();
            contextMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // headerPanel
            // 
            headerPanel.BackColor = SystemColors.Control;
            headerPanel.Controls.Add(clearList);
            headerPanel.Controls.Add(lblError);
            resources.ApplyResources(headerPanel, "headerPanel");
            headerPanel.Name = "headerPanel";
            headerPanel.Paint += headerPanel_Paint;
            // 
            // clearList
            // 
            resources.ApplyResources(clearList, "clearList");
            clearList.Name = "clearList";
            clearList.UseVisualStyleBackColor = true;
            clearList.Click += clearList_Click;
            // 
            // lblError
            // 
            resources.ApplyResources(lblError, "lblError");
            lblError.BackColor = Color.Transparent;
            lblError.ForeColor = Color.Red;
            lblError.Name = "lblError";
            // 
            // dataGridView
            // 
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToResizeColumns = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = Color.Azure;
            dataGridViewCellStyle1.ForeColor = Color.FromArgb(66, 66, 66);
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            dataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            dataGridView.BackgroundColor = Color.White;
            dataGridView.BorderStyle = BorderStyle.None;
            dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Control;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.ColumnHeadersVisible = false;
            dataGridView.Columns.AddRange(new DataGridViewColumn[] { Id, ActivityName, ProgressPercentage, ProgressInfo });
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = SystemColors.Window;
            dataGridViewCellStyle3.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle3.ForeColor = Color.FromArgb(66, 66, 66);
            dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
            dataGridView.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(dataGridView, "dataGridView");
            dataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            dataGridView.GridColor = Color.Gainsboro;
            dataGridView.MultiSelect = false;
            dataGridView.Name = "dataGridView";
            dataGridView.ReadOnly = true;
            dataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = SystemColors.Control;
            dataGridViewCellStyle4.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle4.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = DataGridViewTriState.True;
            dataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            dataGridView.RowHeadersVisible = false;
            dataGridViewCellStyle5.Padding = new Padding(0, 4, 0, 4);
            dataGridViewCellStyle5.SelectionBackColor = Color.White;
            dataGridViewCellStyle5.SelectionForeColor = Color.Black;
            dataGridView.RowsDefaultCellStyle = dataGridViewCellStyle5;
            dataGridView.RowTemplate.DefaultCellStyle.Padding = new Padding(0, 5, 0, 5);
            dataGridView.RowTemplate.Height = 60;
            dataGridView.RowTemplate.ReadOnly = true;
            dataGridView.RowTemplate.Resizable = DataGridViewTriState.False;
            dataGridView.ShowEditingIcon = false;
            dataGridView.CellDoubleClick += dataGridView_CellDoubleClick;
            dataGridView.CellMouseDown += dataGridView_CellMouseDown;
            // 
            // Id
            // 
            Id.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(Id, IdColumn);
            Id.Name = IdColumn;
            Id.ReadOnly = true;
            Id.Resizable = DataGridViewTriState.False;
            // 
            // ActivityName
            // 
            resources.ApplyResources(ActivityName, NameColumn);
            ActivityName.Name = NameColumn;
            ActivityName.ReadOnly = true;
            // 
            // ProgressPercentage
            // 
            resources.ApplyResources(ProgressPercentage, ProgressColumn);
            ProgressPercentage.Name = ProgressColumn;
            ProgressPercentage.ReadOnly = true;
            // 
            // ProgressInfo
            // 
            resources.ApplyResources(ProgressInfo, ProgressInfoColumn);
            ProgressInfo.Name = ProgressInfoColumn;
            ProgressInfo.ReadOnly = true;
            // 
            // contextMenuStrip
            // 
            contextMenuStrip.Items.AddRange(new ToolStripItem[] { showInLibraryToolStripMenuItem, removeFromListToolStripMenuItem, copyDownloadLinkToolStripMenuItem });
            contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(contextMenuStrip, "contextMenuStrip");
            // 
            // showInLibraryToolStripMenuItem
            // 
            showInLibraryToolStripMenuItem.Name = "showInLibraryToolStripMenuItem";
            resources.ApplyResources(showInLibraryToolStripMenuItem, "showInLibraryToolStripMenuItem");
            showInLibraryToolStripMenuItem.Click += showInLibraryToolStripMenuItem_Click;
            // 
            // removeFromListToolStripMenuItem
            // 
            removeFromListToolStripMenuItem.Name = "removeFromListToolStripMenuItem";
            resources.ApplyResources(removeFromListToolStripMenuItem, "removeFromListToolStripMenuItem");
            removeFromListToolStripMenuItem.Click += removeFromListToolStripMenuItem_Click;
            // 
            // copyDownloadLinkToolStripMenuItem
            // 
            copyDownloadLinkToolStripMenuItem.Name = "copyDownloadLinkToolStripMenuItem";
            resources.ApplyResources(copyDownloadLinkToolStripMenuItem, "copyDownloadLinkToolStripMenuItem");
            copyDownloadLinkToolStripMenuItem.Click += copyDownloadLinkToolStripMenuItem_Click;
            // 
            // progressWheel1
            // 
            resources.ApplyResources(progressWheel1, "progressWheel1");
            progressWheel1.BackColor = Color.White;
            progressWheel1.CustomColor = Color.FromArgb(205, 227, 239);
            progressWheel1.Name = "progressWheel1";
            // 
            // ActivityView
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(progressWheel1);
            Controls.Add(dataGridView);
            Controls.Add(headerPanel);
            MinimumSize = new Size(355, 230);
            Name = "ActivityView";
            KeyDown += ImportView_KeyDown;
            headerPanel.ResumeLayout(false);
            ((ISupportInitialize)dataGridView).EndInit();
            contextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Has the signature of UpdateDisplay(int), so BeginInvoke can pass rowIndex as its one
        /// argument.
        /// </summary>
        private delegate void UpdateDisplayDelegate(int rowIndex);
    }

    /// <summary>
    /// Carries a grid row index, not an item identifier.
    /// </summary>
    public class RowEventArgs : EventArgs
    {
        /// <summary>
        /// The position of the row in the grid when the event was raised.
        /// </summary>
        public int RowIndex { get; set; }

        public RowEventArgs(int rowIndex)
        {
            RowIndex = rowIndex;
        }
    }
}
