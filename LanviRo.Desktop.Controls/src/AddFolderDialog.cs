/*
 * Shows a modal folder picker built on an ExpTree shell tree, with a column of shortcut buttons
 * that expand the tree to well-known locations. Selecting a tree node raises ExpTreeNodeSelected,
 * whose handler records Path, shows it in the path label and enables Add only for an existing
 * directory. The check box feeds AddSubFolders through its CheckedChanged handler. Add and Cancel
 * close the form through their DialogResult values, after which the caller reads Path and
 * AddSubFolders.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Resources;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

using ExpTreeLib;
using LanviRo.Desktop.Themes;
using Solbenex.Components.Common;
using LanviRo.Model.Implementation;


namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Summary description for AddFolderDialog.
    /// </summary>
    public class AddFolderDialog : System.Windows.Forms.Form, IAddFolderDialog
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Shell tree that starts at the Desktop; both the shortcut buttons and the user navigate
        /// it, and its selection event is the only place Path is set.
        /// </summary>
        private ExpTree explorerTree;
        private CheckBox addSubfoldersChk;
        private Button add;
        private Button cancel;
        private Label label1;
        private ExtendedFlowLayoutPanel flowLayoutPanel1;
        private Label path;
        private Button videos;
        private Button pictures;
        private Button music;
        private Button documents;
        private Button desktop;
        private Button computer;
        private Button network;

        /// <summary>
        /// Mirrors the check box; false unless the user checks it.
        /// </summary>
        public bool AddSubFolders { get; private set; }

        /// <summary>
        /// Null until the first tree selection, then the last selected path whether or not it
        /// exists on disk.
        /// </summary>
        public string Path { get; private set; }

        public ICollection<MediaType> MediaTypes
        {
            get
            {
                return null;
            }
        }

        public AddFolderDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Must follow InitializeComponent, which sets the caption to "AddFolderDialog"; this
            // themed string replaces it.
            this.Text = ThemeManager.Instance.GetString("lanviRoCaption");

            // Add carries DialogResult.OK, so it stays off until a selection has set Path to an
            // existing folder.
            add.Enabled = false;

            // Music, Photos and Videos get their images from resources in InitializeComponent; the
            // other four take shell icons here.
            SetButtonImage(new CShItem(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal)), documents);
            SetButtonImage(new CShItem(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop)), desktop);
            SetButtonImage(CShItem.GetCShItem(ShellDll.CSIDL.DRIVES), computer);
            // Computer and Network are fetched by CSIDL rather than by a folder path.
            SetButtonImage(CShItem.GetCShItem(ShellDll.CSIDL.NETWORK), network);
            
        }

        private void music_Click(object sender, EventArgs e)
        {
            ShowNode(System.Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
        }

        private void pictures_Click(object sender, EventArgs e)
        {
            ShowNode(System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
        }

        private void videos_Click(object sender, EventArgs e)
        {
            // Unlike the other folder buttons, the Videos path comes from SafeNativeMethods rather
            // than Environment.GetFolderPath.
            ShowNode(SafeNativeMethods.GetOrMakeVideoFolderPath());
        }

        private void documents_Click(object sender, EventArgs e)
        {
            ShowNode(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }

        private void desktop_Click(object sender, EventArgs e)
        {
            ShowNode(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
        }

        private void computer_Click(object sender, EventArgs e)
        {
            // The shell item goes straight to ExpandANode instead of being turned into a path
            // string as ShowNode does; the using disposes it once the tree has expanded.
            using (CShItem computerFolder = CShItem.GetCShItem(ShellDll.CSIDL.DRIVES))
            {
                explorerTree.ExpandANode(computerFolder);
            }
        }

        private void network_Click(object sender, EventArgs e)
        {
            // The item is disposed once its path has been read.
            using (CShItem networkFolder = CShItem.GetCShItem(ShellDll.CSIDL.NETWORK))
            {
                ShowNode(networkFolder.Path);
            }
        }

        /// <summary>
        /// Puts the item's system image-list icon on the button as a bitmap; the icon itself is
        /// disposed after copying.
        /// </summary>
        private static void SetButtonImage(CShItem shItem, ButtonBase button)
        {
            // The using disposes the item the caller passed in, so callers hand it over and must
            // not use it afterwards.
            using (CShItem shellObj = shItem)
            {
                // The item's index in the system image list selects the icon, which GetIcon
                // returns as a separate Icon object that is then copied and disposed.
                int index = SystemImageListManager.GetIconIndex(ref shItem, false, false);
                using (Icon icon = SystemImageListManager.GetIcon(index, true))
                {
                    // Icon.ToBitmap creates an independent Bitmap, so the button keeps a valid
                    // image after the icon is disposed.
                    button.Image = icon.ToBitmap();
                }
            }
        }

        private void ShowNode(string pathToShow)
        {
            // Each call builds a fresh shell item from the path, has the tree expand down to it,
            // and then disposes the item; the tree's own selection event, not this method, updates
            // Path.
            using (CShItem shellObj = new CShItem(pathToShow))
            {
                explorerTree.ExpandANode(shellObj);
            }
        }

        private void addSubfoldersChk_CheckedChanged(object sender, EventArgs e)
        {
            // Stays false until the box is checked.
            this.AddSubFolders = this.addSubfoldersChk.Checked;
        }

        /// <summary>
        /// Raised by the tree for every node selection, including ones made by the shortcut
        /// buttons' expansion if the tree selects the node.
        /// </summary>
        private void explorerTree_ExpTreeNodeSelected(string SelPath, CShItem Item)
        {
            // Directory.Exists is false for shell nodes without a file-system path, such as
            // Network, and for null or empty paths, so Add stays disabled until a real folder is
            // selected.
            add.Enabled = Directory.Exists(SelPath);
            // Path follows every selection, even ones that leave Add disabled, so it is only
            // meaningful after the dialog returns OK.
            path.Text = Path = SelPath;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so in this class only the base
            // disposal runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddFolderDialog));
            this.explorerTree = new ExpTreeLib.ExpTree();
            this.addSubfoldersChk = new System.Windows.Forms.CheckBox();
            this.add = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.path = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new ExtendedFlowLayoutPanel();
            this.music = new System.Windows.Forms.Button();
            this.pictures = new System.Windows.Forms.Button();
            this.videos = new System.Windows.Forms.Button();
            this.documents = new System.Windows.Forms.Button();
            this.desktop = new System.Windows.Forms.Button();
            this.computer = new System.Windows.Forms.Button();
            this.network = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // explorerTree
            // 
            this.explorerTree.AllowDrop = true;
            this.explorerTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.explorerTree.Cursor = System.Windows.Forms.Cursors.Default;
            this.explorerTree.Location = new System.Drawing.Point(117, 44);
            this.explorerTree.Name = "explorerTree";
            this.explorerTree.ShowHiddenFolders = false;
            this.explorerTree.ShowRootLines = false;
            this.explorerTree.Size = new System.Drawing.Size(360, 312);
            this.explorerTree.StartUpDirectory = ExpTreeLib.ExpTree.StartDir.Desktop;
            this.explorerTree.TabIndex = 0;
            this.explorerTree.ExpTreeNodeSelected += new ExpTreeLib.ExpTree.ExpTreeNodeSelectedEventHandler(this.explorerTree_ExpTreeNodeSelected);
            // 
            // addSubfoldersChk
            // 
            this.addSubfoldersChk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.addSubfoldersChk.AutoSize = true;
            this.addSubfoldersChk.Location = new System.Drawing.Point(118, 406);
            this.addSubfoldersChk.Name = "addSubfoldersChk";
            this.addSubfoldersChk.Size = new System.Drawing.Size(160, 17);
            this.addSubfoldersChk.TabIndex = 1;
            this.addSubfoldersChk.Text = "Also add subfolders to library";
            this.addSubfoldersChk.UseVisualStyleBackColor = true;
            this.addSubfoldersChk.CheckedChanged += new System.EventHandler(this.addSubfoldersChk_CheckedChanged);
            // 
            // add
            // 
            this.add.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.add.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.add.Location = new System.Drawing.Point(322, 403);
            this.add.Name = "add";
            this.add.Size = new System.Drawing.Size(75, 23);
            this.add.TabIndex = 2;
            this.add.Text = "Add";
            this.add.UseVisualStyleBackColor = true;
            // 
            // cancel
            // 
            this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(403, 403);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 3;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(117, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(258, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Select folder to add to the lanviRo Media Library.";
            // 
            // path
            // 
            this.path.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.path.AutoEllipsis = true;
            this.path.Location = new System.Drawing.Point(118, 363);
            this.path.Name = "path";
            this.path.Size = new System.Drawing.Size(360, 23);
            this.path.TabIndex = 6;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.music);
            this.flowLayoutPanel1.Controls.Add(this.pictures);
            this.flowLayoutPanel1.Controls.Add(this.videos);
            this.flowLayoutPanel1.Controls.Add(this.documents);
            this.flowLayoutPanel1.Controls.Add(this.desktop);
            this.flowLayoutPanel1.Controls.Add(this.computer);
            this.flowLayoutPanel1.Controls.Add(this.network);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(78, 420);
            this.flowLayoutPanel1.TabIndex = 5;
            // 
            // music
            // 
            this.music.Image = global::LanviRo.Desktop.Controls.Properties.Resources.LibraryMusic;
            this.music.Location = new System.Drawing.Point(0, 0);
            this.music.Margin = new System.Windows.Forms.Padding(0);
            this.music.Name = "music";
            this.music.Size = new System.Drawing.Size(78, 60);
            this.music.TabIndex = 8;
            this.music.Text = "Music";
            this.music.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.music.UseVisualStyleBackColor = true;
            this.music.Click += new System.EventHandler(this.music_Click);
            // 
            // pictures
            // 
            this.pictures.Image = global::LanviRo.Desktop.Controls.Properties.Resources.LibraryPictures;
            this.pictures.Location = new System.Drawing.Point(0, 60);
            this.pictures.Margin = new System.Windows.Forms.Padding(0);
            this.pictures.Name = "pictures";
            this.pictures.Size = new System.Drawing.Size(78, 60);
            this.pictures.TabIndex = 6;
            this.pictures.Text = "Photos";
            this.pictures.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.pictures.UseVisualStyleBackColor = true;
            this.pictures.Click += new System.EventHandler(this.pictures_Click);
            // 
            // videos
            // 
            this.videos.Image = global::LanviRo.Desktop.Controls.Properties.Resources.LibraryVideo;
            this.videos.Location = new System.Drawing.Point(0, 120);
            this.videos.Margin = new System.Windows.Forms.Padding(0);
            this.videos.Name = "videos";
            this.videos.Size = new System.Drawing.Size(78, 60);
            this.videos.TabIndex = 7;
            this.videos.Text = "Videos";
            this.videos.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.videos.UseVisualStyleBackColor = true;
            this.videos.Click += new System.EventHandler(this.videos_Click);
            // 
            // documents
            // 
            this.documents.Location = new System.Drawing.Point(0, 180);
            this.documents.Margin = new System.Windows.Forms.Padding(0);
            this.documents.Name = "documents";
            this.documents.Size = new System.Drawing.Size(78, 60);
            this.documents.TabIndex = 9;
            this.documents.Text = "Documents";
            this.documents.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.documents.UseVisualStyleBackColor = true;
            this.documents.Click += new System.EventHandler(this.documents_Click);
            // 
            // desktop
            // 
            this.desktop.Location = new System.Drawing.Point(0, 240);
            this.desktop.Margin = new System.Windows.Forms.Padding(0);
            this.desktop.Name = "desktop";
            this.desktop.Size = new System.Drawing.Size(78, 60);
            this.desktop.TabIndex = 10;
            this.desktop.Text = "Desktop";
            this.desktop.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.desktop.UseVisualStyleBackColor = true;
            this.desktop.Click += new System.EventHandler(this.desktop_Click);
            // 
            // computer
            // 
            this.computer.Location = new System.Drawing.Point(0, 300);
            this.computer.Margin = new System.Windows.Forms.Padding(0);
            this.computer.Name = "computer";
            this.computer.Size = new System.Drawing.Size(78, 60);
            this.computer.TabIndex = 11;
            this.computer.Text = "Computer";
            this.computer.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.computer.UseVisualStyleBackColor = true;
            this.computer.Click += new System.EventHandler(this.computer_Click);
            // 
            // network
            // 
            this.network.Location = new System.Drawing.Point(0, 360);
            this.network.Margin = new System.Windows.Forms.Padding(0);
            this.network.Name = "network";
            this.network.Size = new System.Drawing.Size(78, 60);
            this.network.TabIndex = 12;
            this.network.Text = "Network";
            this.network.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.network.UseVisualStyleBackColor = true;
            this.network.Click += new System.EventHandler(this.network_Click);
            // 
            // AddFolderDialog
            // 
            this.AcceptButton = this.add;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(489, 441);
            this.Controls.Add(this.path);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.explorerTree);
            this.Controls.Add(this.addSubfoldersChk);
            this.Controls.Add(this.add);
            this.Controls.Add(this.cancel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(505, 250);
            this.Name = "AddFolderDialog";
            this.ShowInTaskbar = false;
            this.Text = "AddFolderDialog";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region IAddFolderDialog Members

        /// <summary>
        /// The explicit interface member shows the form modally through Form.ShowDialog.
        /// </summary>
        DialogResult IAddFolderDialog.ShowDialog()
        {
            // Inside the class, this.ShowDialog() binds to the public Form.ShowDialog, not to this
            // explicit interface member, so the call does not recurse.
            return this.ShowDialog();
        }

        #endregion
    }
}
