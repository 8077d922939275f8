/*
 * Describes one import: the source Uri, how far its download has got, the folder and filename it
 * lands in, its media type, and the MediaData it belongs to.
 */
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary
{
    public class ImportData : IImportData, IBaseData
    {
        #region Public Interface

        public virtual int Id
        {
            get; set;
        }

        public virtual ImportType ImportType
        {
            get;
            set;
        }

        public virtual ImportKind ImportKind
        {
            get;
            set;
        }

        public virtual string Uri
        {
            get;
            set;
        }

        /// <summary>
        /// Holds a percentage; nothing here keeps it within 0 to 100.
        /// </summary>
        public virtual int DownloadPercent
        {
            get;
            set;
        }

        public virtual string DownloadFolder
        {
            get;
            set;
        }

        public virtual string Filename
        {
            get;
            set;
        }

        public virtual MediaType Type
        {
            get;
            set;
        }

        /// <summary>
        /// MediaData.ImportData points the other way, so the two records can reference each other.
        /// </summary>
        public virtual MediaData MediaData
        {
            get;
            set;
        }

        #endregion
    }
}
