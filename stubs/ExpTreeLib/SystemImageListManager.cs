// Stands in for ExpTreeLib's SystemImageListManager (access to the Windows system image list; not served).
// There is no system image list here: every folder shares index 0, whose icon is the framework's stock
// Windows logo icon.
using System;
using System.Drawing;

namespace ExpTreeLib
{
    public static class SystemImageListManager
    {
        private const int FolderIndex = 0;

        public static int GetIconIndex(ref CShItem item, bool getOpenIcon, bool getSelectedIcon)
        {
            if (item == null) throw new ArgumentNullException("item");
            return FolderIndex;
        }

        /// <summary>
        /// A new icon each call, of the stock icon's size nearest 16x16 when small, else 32x32; the caller
        /// disposes it.
        /// </summary>
        public static Icon GetIcon(int index, bool smallIcon)
        {
            if (index != FolderIndex) throw new ArgumentOutOfRangeException("index");
            int size = smallIcon ? 16 : 32;
            return new Icon(SystemIcons.WinLogo, size, size);
        }
    }
}
