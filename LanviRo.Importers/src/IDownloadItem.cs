/*
 * Describes one pending download: where it comes from, its final and temporary names, and its two
 * ways to finish, RestoreFilename to keep the downloaded file and DeleteTempFile to drop it.
 */
namespace LanviRo.Importers
{
    using System;
    using Solbenex.Components.Common;
    using Solbenex.PersistentMediaLibrary;
    using Solbenex.Repository;

    public interface IDownloadItem
    {
        Uri SourceUri { get; }
        /// <summary>
        /// Gets the type of item that will be imported.
        /// </summary>
        ImportType ImportType { get; }
        IMedia Media { get; }
        string Filename { get; }
        string Foldername { get; }
        string TempFilename { get; }
        MediaType Type { get; }
        void RestoreFilename(ImportKind importKind);
        void DeleteTempFile();
    }
}
