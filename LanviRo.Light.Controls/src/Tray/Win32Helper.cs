using System.Runtime.InteropServices;
using System.Windows;
using Standard;

namespace LanviRo.Light.Controls
{
    public static class Win32Helper
    {
        /// <summary>
        /// The taskbar's bounds and docking edge as the shell reports them. Without an answer from the shell
        /// the taskbar is taken to be along the bottom of the work area.
        /// </summary>
        public static TaskBarLayout GetTaskBarLayout()
        {
            var data = new NativeMethods.APPBARDATA();
            data.cbSize = Marshal.SizeOf(typeof(NativeMethods.APPBARDATA));
            if (NativeMethods.SHAppBarMessage(NativeMethods.ABM_GETTASKBARPOS, ref data) == System.IntPtr.Zero)
            {
                Rect work = SystemParameters.WorkArea;
                return new TaskBarLayout(new Rect(work.Left, work.Bottom, work.Width, SystemParameters.PrimaryScreenHeight - work.Bottom),
                    TaskBarAlignment.Bottom);
            }
            var bounds = new Rect(new Point(data.rc.Left, data.rc.Top), new Point(data.rc.Right, data.rc.Bottom));
            return new TaskBarLayout(DpiHelper.DeviceRectToLogical(bounds), (TaskBarAlignment)data.uEdge);
        }
    }
}
