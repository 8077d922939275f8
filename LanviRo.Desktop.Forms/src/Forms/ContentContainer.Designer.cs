namespace LanviRo.Desktop.Forms
{
	partial class ContentContainer
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainSplitContainer = new LanviRo.Desktop.Controls.ExtendedSplitContainer();
			this.LibraryItemsPane = new LanviRo.Desktop.Controls.ExtendedPanel();
			this.extendedPanel1 = new LanviRo.Desktop.Controls.ExtendedPanel();
			this.loadProgress = new LanviRo.Desktop.Controls.LoadProgress();
			this.topMenuView = new LanviRo.Desktop.Views.TopMenuView();
			this.mainSplitContainer.Panel2.SuspendLayout();
			this.mainSplitContainer.SuspendLayout();
			this.extendedPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainSplitContainer
			// 
			this.mainSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(132)))), ((int)(((byte)(132)))), ((int)(((byte)(132)))));
			this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.mainSplitContainer.Location = new System.Drawing.Point(0, 24);
			this.mainSplitContainer.Margin = new System.Windows.Forms.Padding(0);
			this.mainSplitContainer.Name = "mainSplitContainer";
			// 
			// mainSplitContainer.Panel1
			// 
			this.mainSplitContainer.Panel1.AutoScroll = true;
			this.mainSplitContainer.Panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(228)))), ((int)(((byte)(234)))));
			this.mainSplitContainer.Panel1MinSize = 140;
			// 
			// mainSplitContainer.Panel2
			// 
			this.mainSplitContainer.Panel2.Controls.Add(this.LibraryItemsPane);
			this.mainSplitContainer.Panel2MinSize = 140;
			this.mainSplitContainer.Size = new System.Drawing.Size(1024, 736);
			this.mainSplitContainer.SplitterDistance = 200;
			this.mainSplitContainer.SplitterWidth = 1;
			this.mainSplitContainer.TabIndex = 35;
			// 
			// LibraryItemsPane
			// 
			this.LibraryItemsPane.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(132)))), ((int)(((byte)(132)))), ((int)(((byte)(132)))));
			this.LibraryItemsPane.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LibraryItemsPane.Location = new System.Drawing.Point(0, 0);
			this.LibraryItemsPane.Name = "LibraryItemsPane";
			this.LibraryItemsPane.Size = new System.Drawing.Size(823, 736);
			this.LibraryItemsPane.TabIndex = 0;
			// 
			// extendedPanel1
			// 
			this.extendedPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(103)))), ((int)(((byte)(103)))), ((int)(((byte)(103)))));
			this.extendedPanel1.Controls.Add(this.loadProgress);
			this.extendedPanel1.Controls.Add(this.topMenuView);
			this.extendedPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.extendedPanel1.Location = new System.Drawing.Point(0, 0);
			this.extendedPanel1.Name = "extendedPanel1";
			this.extendedPanel1.Size = new System.Drawing.Size(1024, 24);
			this.extendedPanel1.TabIndex = 0;
			// 
			// loadProgress
			// 
			this.loadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.loadProgress.BackColor = System.Drawing.Color.Gray;
			this.loadProgress.Location = new System.Drawing.Point(869, 0);
			this.loadProgress.Name = "loadProgress";
			this.loadProgress.Padding = new System.Windows.Forms.Padding(0, 3, 5, 0);
			this.loadProgress.Size = new System.Drawing.Size(155, 23);
			this.loadProgress.TabIndex = 17;
			// 
			// topMenuView
			// 
			this.topMenuView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.topMenuView.AutoSize = false;
			this.topMenuView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(198)))), ((int)(((byte)(198)))));
			this.topMenuView.Dock = System.Windows.Forms.DockStyle.None;
			this.topMenuView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.topMenuView.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.topMenuView.Location = new System.Drawing.Point(0, 0);
			this.topMenuView.Name = "topMenuView";
			this.topMenuView.Size = new System.Drawing.Size(1024, 23);
			this.topMenuView.TabIndex = 16;
			this.topMenuView.Text = "topMenuView";
			// 
			// ContentContainer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(198)))), ((int)(((byte)(198)))));
			this.Controls.Add(this.mainSplitContainer);
			this.Controls.Add(this.extendedPanel1);
			this.Name = "ContentContainer";
			this.Size = new System.Drawing.Size(1024, 760);
			this.mainSplitContainer.Panel2.ResumeLayout(false);
			this.mainSplitContainer.ResumeLayout(false);
			this.extendedPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private LanviRo.Desktop.Controls.ExtendedSplitContainer mainSplitContainer;
		private LanviRo.Desktop.Controls.ExtendedPanel LibraryItemsPane;
		private LanviRo.Desktop.Views.TopMenuView topMenuView;
		private LanviRo.Desktop.Controls.ExtendedPanel extendedPanel1;
		private LanviRo.Desktop.Controls.LoadProgress loadProgress;
	}
}
