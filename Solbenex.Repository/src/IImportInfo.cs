using System;
using System.ComponentModel;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
    /// <summary>
    /// State of one import or download in progress.
    /// </summary>
    public interface IImportInfo
    {
        int Id { get; }
        ImportType ImportType { get; set; }
        ImportKind ImportKind { get; set; }
        string Uri { get; set; }
        int DownloadPercent { get; set; }
        string DownloadFolder { get; set; }
        string Filename { get; set; }
        MediaType Type { get; set; }
        IMedia Media { get; set; }
        // In PLImportInfo's order: Mono binds a grid to an empty list by these properties and to a
        // filled one by its first item's.
        string DisplayName { get; }
        /// <summary>
        /// CurrentDownload and TotalDownload hold the transferred and expected amounts of the
        /// download.
        /// </summary>
        long CurrentDownload { get; set; }
        long TotalDownload { get; set; }

        string ProgressInfo { get; }
    }
}
