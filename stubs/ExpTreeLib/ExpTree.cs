// Stands in for ExpTreeLib's ExpTree (a tree of the Windows shell namespace; not served). It hands on to a
// Windows Forms TreeView over the real file system: the start folder (the Desktop folder) at the top, holding a
// Computer node with every logical drive and then its own subfolders. Folders are read when first expanded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ExpTreeLib
{
    public class ExpTree : UserControl
    {
        public enum StartDir
        {
            Desktop
        }

        public delegate void ExpTreeNodeSelectedEventHandler(string SelPath, CShItem Item);

        /// <summary>
        /// Raised when a node is selected, by the user or by ExpandANode; SelPath is empty for Computer.
        /// </summary>
        public event ExpTreeNodeSelectedEventHandler ExpTreeNodeSelected;

        private static readonly StringComparison PathComparison =
            Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        private readonly TreeView treeView = new TreeView();
        private TreeNode startNode;
        private TreeNode computerNode;
        private StartDir startUpDirectory = StartDir.Desktop;
        private bool showHiddenFolders;

        public ExpTree()
        {
            treeView.Dock = DockStyle.Fill;
            treeView.HideSelection = false;
            treeView.BeforeExpand += OnBeforeExpand;
            treeView.AfterSelect += OnAfterSelect;
            Controls.Add(treeView);
            BuildRoots();
        }

        public StartDir StartUpDirectory
        {
            get { return startUpDirectory; }
            set
            {
                startUpDirectory = value;
                BuildRoots();
            }
        }

        /// <summary>
        /// Hidden folders are left out unless this is set.
        /// </summary>
        public bool ShowHiddenFolders
        {
            get { return showHiddenFolders; }
            set
            {
                showHiddenFolders = value;
                BuildRoots();
            }
        }

        public bool ShowRootLines
        {
            get { return treeView.ShowRootLines; }
            set { treeView.ShowRootLines = value; }
        }

        /// <summary>
        /// Opens the tree down to the item's folder and selects it. Where part of the path can't be found
        /// (missing, hidden or unreadable), the deepest folder reached is selected; an item with no
        /// file-system path selects Computer.
        /// </summary>
        public void ExpandANode(CShItem item)
        {
            if (item == null) throw new ArgumentNullException("item");
            TreeNode node = FindNode(item.Path);
            node.Expand();
            treeView.SelectedNode = node;
            node.EnsureVisible();
        }

        private void BuildRoots()
        {
            treeView.BeginUpdate();
            try
            {
                treeView.Nodes.Clear();
                startNode = CreateFolderNode(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Desktop");
                startNode.Nodes.Clear();
                computerNode = new TreeNode("Computer") { Tag = new CShItem(string.Empty) };
                foreach (string drive in Directory.GetLogicalDrives())
                {
                    computerNode.Nodes.Add(CreateFolderNode(drive, drive));
                }
                startNode.Nodes.Add(computerNode);
                AddSubfolders(startNode);
                treeView.Nodes.Add(startNode);
                startNode.Expand();
            }
            finally
            {
                treeView.EndUpdate();
            }
        }

        /// <summary>
        /// A node whose subfolders are read on first expand; until then it holds one empty placeholder.
        /// </summary>
        private static TreeNode CreateFolderNode(string path, string text)
        {
            TreeNode node = new TreeNode(text) { Tag = new CShItem(path) };
            node.Nodes.Add(new TreeNode());
            return node;
        }

        private static bool IsPlaceholder(TreeNode node)
        {
            return node.Tag == null;
        }

        private void OnBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            FillIfNeeded(e.Node);
        }

        private void FillIfNeeded(TreeNode node)
        {
            if (node.Nodes.Count == 1 && IsPlaceholder(node.Nodes[0]))
            {
                node.Nodes.Clear();
                AddSubfolders(node);
            }
        }

        /// <summary>
        /// Adds the folder's subfolders sorted by name; a folder that can't be read gets none.
        /// </summary>
        private void AddSubfolders(TreeNode node)
        {
            string path = ((CShItem)node.Tag).Path;
            List<DirectoryInfo> subfolders = new List<DirectoryInfo>();
            try
            {
                foreach (DirectoryInfo subfolder in new DirectoryInfo(path).GetDirectories())
                {
                    if (showHiddenFolders || (subfolder.Attributes & FileAttributes.Hidden) == 0)
                    {
                        subfolders.Add(subfolder);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return;
            }
            subfolders.Sort((a, b) => StringComparer.CurrentCultureIgnoreCase.Compare(a.Name, b.Name));
            foreach (DirectoryInfo subfolder in subfolders)
            {
                node.Nodes.Add(CreateFolderNode(subfolder.FullName, subfolder.Name));
            }
        }

        private TreeNode FindNode(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return computerNode;
            }
            string fullPath;
            try
            {
                fullPath = Path.GetFullPath(path);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return computerNode;
            }

            // Start from the start folder when the path lies in it, else from the drive holding it (the
            // longest matching drive root).
            TreeNode node = null;
            string rest = null;
            string startPath = ((CShItem)startNode.Tag).Path;
            if (IsWithin(fullPath, startPath))
            {
                node = startNode;
                rest = fullPath.Substring(startPath.Length);
            }
            else
            {
                foreach (TreeNode drive in computerNode.Nodes)
                {
                    string drivePath = ((CShItem)drive.Tag).Path;
                    if (IsWithin(fullPath, drivePath) && (node == null || drivePath.Length > ((CShItem)node.Tag).Path.Length))
                    {
                        node = drive;
                        rest = fullPath.Substring(drivePath.Length);
                    }
                }
                if (node == null)
                {
                    return computerNode;
                }
            }

            foreach (string name in rest.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                FillIfNeeded(node);
                TreeNode next = null;
                foreach (TreeNode child in node.Nodes)
                {
                    if (string.Equals(child.Text, name, PathComparison))
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    break;
                }
                node.Expand();
                node = next;
            }
            return node;
        }

        /// <summary>
        /// True when path is folder itself or lies below it, compared whole name by whole name: C:\Music2
        /// is not within C:\Music.
        /// </summary>
        private static bool IsWithin(string path, string folder)
        {
            if (string.IsNullOrEmpty(folder) || !path.StartsWith(folder, PathComparison))
            {
                return false;
            }
            return path.Length == folder.Length
                   || folder[folder.Length - 1] == Path.DirectorySeparatorChar
                   || path[folder.Length] == Path.DirectorySeparatorChar;
        }

        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            ExpTreeNodeSelectedEventHandler handler = ExpTreeNodeSelected;
            CShItem item = (CShItem)e.Node.Tag;
            if (handler != null)
            {
                handler(item.Path, item);
            }
        }
    }
}
