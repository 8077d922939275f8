/*
 * Contract for a modal dialog that returns a folder path, a subfolder choice and the media types
 * to include.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls
{
    public interface IAddFolderDialog
    {
        bool AddSubFolders { get; }
        string Path { get; }
        ICollection<MediaType> MediaTypes { get; }
        DialogResult ShowDialog();
    }
}
