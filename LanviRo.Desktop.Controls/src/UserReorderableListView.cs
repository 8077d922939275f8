using System;
using System.Security.Permissions;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// List view whose rows the user can reorder by drag and drop (see
    /// UserReorderableListViewHelper). While HookPaint is set, each paint is bracketed by
    /// PaintHookBegin and PaintHookEnd, and PaintHook is raised after the list has painted, so the
    /// helper can draw its insertion line on top.
    /// </summary>
    public class UserReorderableListView : ExtendedListView
    {
        private const int WM_PAINT = 0x000F;

        public event EventHandler PaintHookBegin = delegate { };
        public event EventHandler PaintHook = delegate { };
        public event EventHandler PaintHookEnd = delegate { };

        public bool HookPaint { get; set; }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PAINT && HookPaint)
            {
                PaintHookBegin(this, EventArgs.Empty);
                base.WndProc(ref m);
                PaintHook(this, EventArgs.Empty);
                PaintHookEnd(this, EventArgs.Empty);
                return;
            }
            base.WndProc(ref m);
        }
    }
}
