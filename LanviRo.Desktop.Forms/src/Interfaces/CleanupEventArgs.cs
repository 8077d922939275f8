using System;
using System.Collections.Generic;
using LanviRo.Model.Implementation;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The folders of missing media the user chose to remove from the library.
    /// </summary>
    public class CleanupEventArgs : EventArgs
    {
        public CleanupEventArgs(ICollection<FolderInfo> folderInfos)
        {
            FolderInfos = folderInfos;
        }

        public ICollection<FolderInfo> FolderInfos { get; private set; }
    }
}
