/*
 * Internal base for sidebar trees that take drops. It raises enter, over, drop and leave events
 * and lets the holder highlight or clear the hovered node.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    interface ISidebarClipboard
    {
        event EventHandler<SidebarDragEventArgs> DragEnterTree;
        event EventHandler<SidebarDragEventArgs> DragOverTree;
        event EventHandler<SidebarDragEventArgs> DragDropTree;
        event EventHandler<SidebarEventArgs> DragLeaveTree;

        void HighlightHoveredNode(UltraTreeNode nodeAtPoint);

        void ClearHoveredNode();
    }
}
