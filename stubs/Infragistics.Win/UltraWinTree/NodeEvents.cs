// Stand-in for the node event arguments and handlers of Infragistics.Win.UltraWinTree (NetAdvantage
// WinForms): raised by UltraTree before and after a node is activated, collapsed or checked, and when
// a label edit ends.
using System;
using System.ComponentModel;

namespace Infragistics.Win.UltraWinTree
{
    public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);

    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

    public delegate void ValidateLabelEditEventHandler(object sender, ValidateLabelEditEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(UltraTreeNode node)
        {
            TreeNode = node;
        }

        /// <summary>
        /// The node concerned; null when the tree's active node is cleared.
        /// </summary>
        public UltraTreeNode TreeNode { get; }
    }

    /// <summary>
    /// Setting Cancel stops the change.
    /// </summary>
    public class CancelableNodeEventArgs : CancelEventArgs
    {
        public CancelableNodeEventArgs(UltraTreeNode node)
        {
            TreeNode = node;
        }

        public UltraTreeNode TreeNode { get; }
    }

    /// <summary>
    /// Raised when the user ends a label edit with new text. Cancel keeps the old text;
    /// StayInEditMode opens the editor on the node again.
    /// </summary>
    public class ValidateLabelEditEventArgs : EventArgs
    {
        public ValidateLabelEditEventArgs(UltraTreeNode node, string labelEditText)
        {
            Node = node;
            LabelEditText = labelEditText;
        }

        public UltraTreeNode Node { get; }

        /// <summary>
        /// The text typed; it becomes the node's text unless the edit is cancelled.
        /// </summary>
        public string LabelEditText { get; }

        public bool Cancel { get; set; }

        public bool StayInEditMode { get; set; }
    }
}
